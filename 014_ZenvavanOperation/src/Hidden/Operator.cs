/*
 * Runs a chain of steps that share one status and stop once any step leaves that status outside
 * the Run state. Each RunOperation overload first checks the stored status. If it is not Run, the
 * step is skipped. Otherwise the step runs and, except for the Action overload, its returned
 * Status replaces the stored one. A non-empty message is then shown in a dialog. A thrown
 * exception becomes a Failed status and an error dialog. Every method returns the same instance so
 * calls can be chained, and Clear reopens the chain.
 */
using System;
using System.Windows;
using Zenvavan.Operation.Resources.Localization;
using Zenvavan.Operation.Utility;

namespace Zenvavan.Operation.Hidden
{
    internal class Operator : IOperator, IDisposable
    {
        /// <summary>
        /// The single status every RunOperation reads before running; one non-Run result turns all
        /// later calls into no-ops until Clear.
        /// </summary>
        private Status status;
        private bool disposed;

        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal Operator()
        {
            // Starting in Run lets the first step of a chain execute.
            status = Status.Run();
        }

        public IOperator RunOperation<T>(IOperation<T> operation, out T p)
        {
            if (status.State != State.Run)
            {
                // The out parameter must be assigned on every path, so a skipped step yields
                // default(T), e.g. 0 for int or null for a reference type.
                p = default(T);
                return this;
            }

            try
            {
                // The operation's returned status decides whether later steps in the chain run.
                status = operation.Set(out p);
                // An empty message shows no dialog; with a message, a status still in Run gets an
                // information dialog and any other state a warning.
                if (!string.IsNullOrEmpty(status.Message))
                {
                    if (status.State == State.Run)
                    {
                        MessageBox.Show(status.Message, MyAppResource.attention, MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(status.Message, MyAppResource.warning, MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                }
                return this;
            }
            catch (Exception e)
            {
                // The Failed message joins the base exception, the outer message and the stack
                // trace on separate lines, and the chain stops from here on.
                status = Status.Failed(e.GetBaseException() + "\n" + e.Message + "\n" + e.StackTrace);
                MessageBox.Show(status.Message, MyAppResource.error, MessageBoxButton.OK, MessageBoxImage.Hand);
                p = default(T);
                return this;
            }
        }

        public IOperator RunOperation(Action<IOperator> callback)
        {
            if (status.State != State.Run)
            {
                return this;
            }

            try
            {
                // The Action returns no status, so the stored status changes only if the callback
                // throws or calls RunOperation on the operator it receives, which is this same
                // instance and so shares its status.
                callback(this);
                return this;
            }
            catch (Exception e)
            {
                status = Status.Failed(e.GetBaseException() + "\n" + e.Message + "\n" + e.StackTrace);
                MessageBox.Show(status.Message, MyAppResource.error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return this;
            }
        }

        public IOperator RunOperation(Func<Status> callback)
        {
            if (status.State != State.Run)
            {
                return this;
            }

            try
            {
                // Same status and dialog handling as the IOperation overloads, but with the Status
                // supplied by a delegate.
                status = callback();
                if (!string.IsNullOrEmpty(status.Message))
                {
                    if (status.State == State.Run)
                    {
                        MessageBox.Show(status.Message, MyAppResource.attention, MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(status.Message, MyAppResource.warning, MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                }

                return this;
            }
            catch (Exception e)
            {
                status = Status.Failed(e.GetBaseException() + "\n" + e.Message + "\n" + e.StackTrace);
                MessageBox.Show(status.Message, MyAppResource.error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return this;
            }
        }

        public IOperator RunOperation(IOperation operation)
        {
            if (status.State != State.Run)
            {
                return this;
            }

            try
            {
                status = operation.Set();
                if (!string.IsNullOrEmpty(status.Message))
                {
                    if (status.State == State.Run)
                    {
                        MessageBox.Show(status.Message, MyAppResource.attention, MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        MessageBox.Show(status.Message, MyAppResource.warning, MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                    }
                }
                return this;
            }
            catch (Exception e)
            {
                status = Status.Failed(e.GetBaseException() + "\n" + e.Message + "\n" + e.StackTrace);
                MessageBox.Show(status.Message, MyAppResource.error, MessageBoxButton.OK, MessageBoxImage.Hand);
                return this;
            }
        }

        public IOperator Clear()
        {
            // Resets to Run so steps added after a failure or warning execute again.
            status = Status.Run();
            return this;
        }

        public State GetState()
        {
            // Lets the caller check how a chain ended once all its steps have been called.
            return status.State;
        }
    }
}
