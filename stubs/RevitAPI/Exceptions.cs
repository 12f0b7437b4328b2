// Stand-in for Revit's RevitAPI.dll: the Autodesk.Revit.Exceptions types the stand-in throws.
// Written for this project from its callers; not Autodesk code.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RevitAPIUI")]

namespace Autodesk.Revit.Exceptions
{
    /// <summary>Base of the Revit-specific exceptions that are not argument or state errors.</summary>
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A bad argument; derives from System.ArgumentException so plain catches see it.</summary>
    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message)
            : base(message)
        {
        }

        public ArgumentException(string message, string paramName)
            : base(message, paramName)
        {
        }
    }

    public class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException(string paramName)
            : base("The input argument \"" + paramName + "\" of function is null.", paramName)
        {
        }
    }

    public class ArgumentOutOfRangeException : ArgumentException
    {
        public ArgumentOutOfRangeException(string message, string paramName)
            : base(message, paramName)
        {
        }
    }

    /// <summary>Arguments that are fine alone but not together, e.g. a line shorter than the short-curve tolerance.</summary>
    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message)
            : base(message)
        {
        }
    }

    /// <summary>An operation in the wrong state; derives from System.InvalidOperationException.</summary>
    public class InvalidOperationException : System.InvalidOperationException
    {
        public InvalidOperationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>A model change made while no transaction is open.</summary>
    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException()
            : base("Attempt to modify the model outside of transaction.")
        {
        }
    }

    /// <summary>Thrown when the user cancels an interactive operation (Esc during a pick or a placement).</summary>
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException()
            : base("The user aborted the pick operation.")
        {
        }

        public OperationCanceledException(string message)
            : base(message)
        {
        }
    }
}
