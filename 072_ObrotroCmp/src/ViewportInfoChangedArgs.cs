using System;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Event args on viewport info changed.
    /// </summary>
    public class ViewportInfoChangedArgs : EventArgs
    {
        /// <summary>
        /// Private member - viewport info.
        /// </summary>
        private ViewportInfo info;

        /// <summary>
        /// Constructor - internal, so can be created only in CMP.
        /// </summary>
        /// <param name="source"></param>
        internal ViewportInfoChangedArgs(ViewportInfo source)
        {
            // NewState never returns null, because null is refused here.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            info = source;
        }

        /// <summary>
        /// The new state of the viewport info.
        /// </summary>
        public ViewportInfo NewState
        {
            get
            {
                return info;
            }
        }
    }
}
