namespace Zenvavan.Operation.Utility
{
    /// <summary>
    /// One step of a chain; the returned status decides whether the chain goes on.
    /// </summary>
    public interface IOperation
    {
        Status Set();
    }

    /// <summary>
    /// One step of a chain that hands its result on through the out parameter.
    /// </summary>
    public interface IOperation<T>
    {
        Status Set(out T param);
    }
}
