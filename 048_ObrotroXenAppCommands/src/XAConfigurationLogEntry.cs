/*
 * Models one entry of a configuration log: who did what to which item, with nested property
 * changes and reference changes. The entry id alone identifies it in text form.
 */
using System;

namespace Obrotro.XenApp.Commands
{
    public sealed class XAConfigurationLogEntry
    {
        #region Constructor(s)

        internal XAConfigurationLogEntry()
        {
        }


        /// <summary>
        /// Null or empty ids are rejected. Every other member keeps its default, so Date and
        /// TaskType are null and ItemType holds its enum's zero value.
        /// </summary>
        public XAConfigurationLogEntry(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }

            EntryId = str;
        }
        #endregion

        #region Public Instance Properties

        public string EntryId { get; internal set; }
        public DateTime? Date { get; internal set; }
        public string Account { get; internal set; }
        public LogTaskType? TaskType { get; internal set; }
        /// <summary>
        /// ItemType is not nullable, unlike TaskType, so an entry always reports some item type
        /// even if none was set.
        /// </summary>
        public LogItemType ItemType { get; internal set; }
        public string ItemName { get; internal set; }
        public string Description { get; internal set; }
        public LogPropertyDetail[] Details { get; internal set; }
        public LogReference[] References { get; internal set; }

        #endregion


        #region Public Instance Methods - Overrides

        public override string ToString()
        {
            return EntryId;
        }
        
        #endregion
    }
}
