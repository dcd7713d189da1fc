using System;
using System.Collections.Generic;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// A unit of work over the policy data model. While a transaction is open on a thread, every change of a filter
    /// set's filters, a filter or a setting records how to undo itself; Rollback undoes them newest first, Commit keeps
    /// them (handing the undo steps to an enclosing transaction, if any).
    /// </summary>
    public sealed class Transaction
    {
        [ThreadStatic]
        private static Transaction _current;

        private readonly List<System.Action> _undo = new List<System.Action>();
        private readonly Transaction _parent;
        private bool _completed;

        private Transaction(Transaction parent)
        {
            _parent = parent;
        }

        /// <summary>The innermost open transaction of this thread, or null.</summary>
        public static Transaction Current
        {
            get { return _current; }
        }

        /// <summary>Opens a transaction nested in the current one and makes it current.</summary>
        public static Transaction CreateNew()
        {
            var transaction = new Transaction(_current);
            _current = transaction;
            return transaction;
        }

        /// <summary>Records how to undo a change just made, when a transaction is open.</summary>
        public static void Record(System.Action undo)
        {
            if (_current != null)
            {
                _current._undo.Add(undo);
            }
        }

        public void Commit()
        {
            Complete();
            if (_parent != null)
            {
                _parent._undo.AddRange(_undo);
            }
            _undo.Clear();
        }

        public void Rollback()
        {
            Complete();
            // Undo steps must not record themselves again.
            var current = _current;
            _current = null;
            try
            {
                for (var i = _undo.Count - 1; i >= 0; i--)
                {
                    _undo[i]();
                }
            }
            finally
            {
                _current = current;
                _undo.Clear();
            }
        }

        private void Complete()
        {
            if (_completed)
            {
                throw new InvalidOperationException("The transaction has already been committed or rolled back.");
            }
            _completed = true;
            // Closing an outer transaction also closes the inner ones still current.
            if (IsOpenOnStack())
            {
                _current = _parent;
            }
        }

        private bool IsOpenOnStack()
        {
            for (var t = _current; t != null; t = t._parent)
            {
                if (t == this)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
