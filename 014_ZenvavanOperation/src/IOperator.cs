using System;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Operation
{
    /// <summary>
    /// Runs a chain of steps under one status; every call returns the operator so that calls can be chained.
    /// </summary>
    public interface IOperator : IDisposable
    {
        IOperator RunOperation<T>(IOperation<T> operation, out T p);

        IOperator RunOperation(Action<IOperator> callback);

        IOperator RunOperation(Func<Status> callback);

        IOperator RunOperation(IOperation operation);

        IOperator Clear();

        State GetState();
    }
}
