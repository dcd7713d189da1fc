/*
 * Collects the items and error records for a command's result. Add drops null items, AddRange
 * passes each element through Add, and AddError wraps a message in an InvalidOperationException
 * record. Items and Errors return new arrays, so callers cannot change the internal lists.
 */
namespace Obrotro.Common.Commands
{
    using System.Collections.Generic;
    using System.Management.Automation;

    internal class BaseModel<T>
    {
        protected List<ErrorRecord> errorList = new List<ErrorRecord>();
        protected List<T> itemList = new List<T>();

        public T[] Items
        {
            get
            {
                return itemList.ToArray();
            }
        }

        public ErrorRecord[] Errors
        {
            get
            {
                return errorList.ToArray();
            }
        }

        /// <summary>
        /// A null item is skipped without error; when T is a value type the check always passes, so
        /// every value is kept.
        /// </summary>
        public void Add(T item)
        {
            if (item != null)
            {
                itemList.Add(item);
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            if (items != null)
            {
                foreach (var s in items)
                {
                    Add(s);
                }
            }
        }

        public void AddError(string message, string errorId, object target)
        {
            this.errorList.Add(new ErrorRecord(new System.InvalidOperationException(message),
                                            errorId, ErrorCategory.InvalidOperation, target));
        }
    }
}
