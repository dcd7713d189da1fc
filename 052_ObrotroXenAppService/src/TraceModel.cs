namespace Obrotro.XenApp.Service
{
    using System.Collections.Generic;
    
    using XenApp.Commands;

    /// <summary>
    /// Encapsulates all errors and warnings, as well as an array of items.
    /// </summary>
    /// <typeparam name="T">Cmdlet output type.</typeparam>
    public class TraceModel<T> : TraceModelBase
    {
        /// <summary> List of objects to be output by a cmdlet.</summary>
        private List<T> itemList = new List<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModel"/> class.
        /// </summary>
        /// <param name="msg">Message to write to tracing log.</param>
        public TraceModel(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModel"/> class.
        /// </summary>
        /// <param name="msg">Message to write to tracing log.</param>
        /// <param name="isAddCmdlet">Whether to add the cmdlet name to trace.</param>
        public TraceModel(string msg, bool isAddCmdlet)
            : base(msg, isAddCmdlet)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceModel"/> class.
        /// </summary>
        /// <param name="msg">Message to write to tracing log.</param>
        /// <param name="handler">Collection of warning and error messages.</param>
        public TraceModel(string msg, ErrorHandler handler)
            : base(msg, handler)
        {
        }

        /// <summary>
        /// Gets the contents of item list as an array.
        /// </summary>
        public T[] Items
        {
            // Each read returns a new array copy, so callers can't change the list, and a caller
            // reading this inside a loop pays for a copy on every read.
            get { return this.itemList.ToArray(); }
        }

        /// <summary>
        /// Adds a non-null item to the item list for retrieval by calling cmdlet.
        /// </summary>
        /// <param name="item">Item to add.</param>
        public void Add(T item)
        {
            // Null items are dropped silently, so Items never holds null and the count can be
            // lower than the number of Add calls.
            if (item != null)
            {
                this.itemList.Add(item);
            }
        }

        /// <summary>
        /// Adds a range of non-null items to the item list for retrieval by calling cmdlet.
        /// </summary>
        /// <param name="items">Item to add.</param>
        public void AddRange(IEnumerable<T> items)
        {
            // A null sequence counts as empty rather than an error, so results that are null can
            // be passed straight in.
            if (items != null)
            {
                foreach (T item in items)
                {
                    // Going through Add keeps the same null filtering for every element of the
                    // range.
                    this.Add(item);
                }
            }
        }
    }
}
