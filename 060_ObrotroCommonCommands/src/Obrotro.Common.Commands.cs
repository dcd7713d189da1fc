/*
 * Plain data records with no behavior: an error description carrying a PowerShell ErrorCategory, a
 * schema and farm record, and two records of admin event and reference list fields. None of them
 * validates or converts values; callers set and read the members directly.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.Management.Automation;

    /// <summary>
    /// Every member is an auto-property with no initializer, so Message, ErrorId and Target start
    /// null, Result 0, IsError false and ErrorCategory its zero value.
    /// </summary>
    public class ErrorItem
    {
        public string Message { get; set; }
        public string ErrorId { get; set; }
        public int Result { get; set; }
        public bool IsError { get; set; }
        public string Target { get; set; }
        public ErrorCategory ErrorCategory { get; set; }
    }

    ///////////////////////////////////////////////////////////////////////////////
    //
    // Data records
    //
    ///////////////////////////////////////////////////////////////////////////////
    /// Summary:
    /// SchemaInfoRec
    ///
    class SchemaInfoRec
    {
        /// <summary>
        /// Sets both strings to empty so owner and farmName read as non-null until a caller assigns
        /// null; the two int fields stay 0.
        /// </summary>
        public SchemaInfoRec()
        {
            m_owner = "";
            m_FarmName = "";
        }

        /// Summary:
        /// Schema owner
        ///
        string m_owner;
        public string owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// Summary:
        /// Farm name
        ///
        string m_FarmName;
        public string farmName
        {
            get { return m_FarmName; }
            set { m_FarmName = value; }
        }

        /// Summary:
        /// Database type used
        ///
        int m_DatabaseType;
        public int databaseType
        {
            get { return m_DatabaseType; }
            set { m_DatabaseType = value; }
        }

        /// Summary:
        /// Schema version
        ///
        int m_SchemaVersion;
        public int schemaVersion
        {
            get { return m_SchemaVersion; }
            set { m_SchemaVersion = value; }
        }

        // Summary
        // This method returns a string representation of this record
        //
        public override string ToString()
        {
            // Calls Object.ToString, which yields the class's full type name rather than any field
            // values.
            return base.ToString();
        }  // ToString()

    }  // class SchemaInfoRec

    class AdminEventDetail
    {
        public AdminEventDetail()
            : base()
        {
        }
        /// <summary>
        /// Internal, unguarded fields: strings default to null, numbers to 0 and Date_Time to
        /// DateTime.MinValue until a caller sets them.
        /// </summary>
        internal long LogEntry_RecordID;
        internal long SiteId;
        internal int LogEvent;
        internal DateTime Date_Time;
        internal String LogOnUserName;
        internal int Status;
        internal int Object_Type;
        internal String Object_Name;
        internal int Admin_TaskType;
        internal long Admin_Task_FormatResId;
        internal int Property_List_Len;
        internal String Property_List;
        internal long Object_RecordId;
        internal long RefList_RecordID;
        /// <summary>
        /// These two fields, with RefList_RecordID, have the same names and types as fields in
        /// ReferenceDetail.
        /// </summary>
        internal int RefList_ObjectType;		
        internal int RefList_SeqID;		
    }
    
    class ReferenceDetail
    {
        public ReferenceDetail()
            : base()
        {
        }
		internal long RefList_RecordID;
		internal int RefList_ObjectType;
		/// <summary>
		/// Nothing here ties these counts to the strings stored beside them.
		/// </summary>
		internal int NamesAdded_Len;
		internal String RefList_NamesAdded;
		internal long RefList_FormatResId_Added;
		internal int NamesRemoved_Len;
		internal String RefList_NamesRemoved;
		internal long RefList_FormatResId_Removed;
		internal int RefList_SeqID;
    }
}
