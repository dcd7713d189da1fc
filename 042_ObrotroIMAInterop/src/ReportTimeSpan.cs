using System;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// Class is used to hold the object type defined from and to
    /// </summary>
    class ReportTimeSpan
    {
        /// <summary>
        /// Both ends start at DateTime.MinValue, and nothing here checks their order.
        /// </summary>
        private DateTime m_dtFrom;
        private DateTime m_dtTo;

        public DateTime From
        {
            get { return m_dtFrom; }
            set { m_dtFrom = value; }
        }

        public DateTime To
        {
            get { return m_dtTo; }
            set { m_dtTo = value; }
        }
    }
}
