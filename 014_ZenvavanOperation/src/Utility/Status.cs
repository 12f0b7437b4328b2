namespace Zenvavan.Operation.Utility
{
    public enum State
    {
        Run,
        Failed,
        Cancel
    }

    /// <summary>
    /// The state a step leaves the chain in, with a message that the operator shows when it is not empty.
    /// </summary>
    public sealed class Status
    {
        private Status(State state, string message)
        {
            State = state;
            Message = message;
        }

        public State State { get; }

        public string Message { get; }

        public static Status Run(string message = null)
        {
            return new Status(State.Run, message);
        }

        public static Status Failed(string message = null)
        {
            return new Status(State.Failed, message);
        }

        public static Status Cancel(string message = null)
        {
            return new Status(State.Cancel, message);
        }
    }
}
