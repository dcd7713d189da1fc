/*
 * Plain data holder for one administrative log entry: event, site, time, user and status, the
 * affected object and task, a property list with its length, and reference-list record keys.
 */
using System;

namespace Obrotro.IMA.Interop
{
    class AdminEventDetail
    {

        internal Int64 LogEntry_RecordID;
        internal Int64 SiteId;
        internal int LogEvent;
        internal DateTime Date_Time;
        internal string LogOnUserName;
        internal int Status;

        internal int Object_Type;
        internal string Object_Name;
        internal int Admin_TaskType;
        internal Int64 Admin_Task_FormatResId;
        internal int Property_List_Len;
        internal string Property_List;

        internal Int64 Object_RecordId;
        internal Int64 RefList_RecordID;
        internal int RefList_ObjectType;
        internal int RefList_SeqID;
         
    }
}
