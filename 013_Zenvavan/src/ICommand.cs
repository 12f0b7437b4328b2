namespace Zenvavan
{
    /// <summary>
    /// The body of a command: what a ribbon button runs.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }
}
