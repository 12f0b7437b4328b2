// Stand-in for Revit's RevitAPI.dll: transactions and transaction groups with a status state machine and
// real undo (snapshot at Start, restore at RollBack). Written for this project from its callers; not Autodesk code.
using System;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed,
    }

    /// <summary>
    /// One undoable change set. Only one may be open per document; Start needs a name; Commit and RollBack
    /// need a started transaction (InvalidOperationException otherwise); a committed or rolled back
    /// transaction can be started again; Dispose rolls back a transaction that is still open.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private DocumentSnapshot snapshot;

        public Transaction(Document document)
            : this(document, null)
        {
        }

        public Transaction(Document document, string name)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            this.name = name;
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A transaction needs a name to start.");
            }
            if (document.OpenTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a new transaction is not permitted: another transaction is still open in this document.");
            }
            snapshot = document.Capture();
            document.OpenTransaction = this;
            status = TransactionStatus.Started;
            return status;
        }

        public TransactionStatus Start(string transactionName)
        {
            name = transactionName;
            return Start();
        }

        public TransactionStatus Commit()
        {
            EnsureStarted();
            document.OpenTransaction = null;
            snapshot = null;
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            document.Restore(snapshot);
            document.OpenTransaction = null;
            snapshot = null;
            status = TransactionStatus.RolledBack;
            return status;
        }

        public TransactionStatus GetStatus()
        {
            return status;
        }

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                RollBack();
            }
        }

        private void EnsureStarted()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started.");
            }
        }
    }

    /// <summary>
    /// Groups transactions: RollBack undoes everything committed since Start, Assimilate keeps it. Cannot be
    /// started, closed or rolled back while a transaction is open; groups nest and must be closed innermost
    /// first. Dispose rolls back a group still open.
    /// </summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status = TransactionStatus.Uninitialized;
        private DocumentSnapshot snapshot;

        public TransactionGroup(Document document, string name)
        {
            this.document = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
        }

        public TransactionStatus Start()
        {
            if (status == TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has already been started.");
            }
            if (document.OpenTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            }
            snapshot = document.Capture();
            document.OpenGroups.Push(this);
            status = TransactionStatus.Started;
            return status;
        }

        /// <summary>Keeps the changes (one undo step in Revit).</summary>
        public TransactionStatus Assimilate()
        {
            Close();
            status = TransactionStatus.Committed;
            return status;
        }

        public TransactionStatus RollBack()
        {
            Close();
            document.Restore(snapshot);
            status = TransactionStatus.RolledBack;
            return status;
        }

        public void Dispose()
        {
            if (status != TransactionStatus.Started)
            {
                return;
            }
            if (document.OpenTransaction != null)
            {
                document.OpenTransaction.RollBack();
            }
            while (document.OpenGroups.Count > 0 && !ReferenceEquals(document.OpenGroups.Peek(), this))
            {
                document.OpenGroups.Peek().RollBack();
            }
            RollBack();
        }

        private void Close()
        {
            if (status != TransactionStatus.Started)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has not been started.");
            }
            if (document.OpenTransaction != null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group cannot be closed while a transaction is open.");
            }
            if (!ReferenceEquals(document.OpenGroups.Peek(), this))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("An inner transaction group is still open.");
            }
            document.OpenGroups.Pop();
        }
    }
}
