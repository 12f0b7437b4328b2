/*
 * Exposes the operation chain publicly by forwarding every call to an internal operator created in
 * the constructor. That inner operator holds the status and shows the dialogs. Each method
 * discards the inner call's return value and returns this wrapper instead, so chained calls stay
 * on the public object.
 */
using System;
using Zenvavan.Operation.Hidden;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Operation
{
    public class Operator : IOperator, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and used for the instance's whole lifetime.
        /// </summary>
        private IOperator o;
        private bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The inner operator is disposed only on an explicit Dispose call, and the
                // disposed flag keeps a second call from disposing it again.
                if (disposing)
                {
                    o.Dispose();
                }
            }
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Operator()
        {
            o = new Hidden.Operator();
        }

        public IOperator RunOperation<T>(IOperation<T> operation, out T p)
        {
            o.RunOperation(operation, out p);
            return this;
        }

        public IOperator RunOperation(Action<IOperator> callback)
        {
            o.RunOperation(callback);
            return this;
        }

        public IOperator RunOperation(Func<Status> callback)
        {
            o.RunOperation(callback);
            return this;
        }

        public IOperator RunOperation(IOperation operation)
        {
            o.RunOperation(operation);
            return this;
        }

        public IOperator Clear()
        {
            o.Clear();
            return this;
        }

        public State GetState()
        {
            return o.GetState();
        }
    }
}
