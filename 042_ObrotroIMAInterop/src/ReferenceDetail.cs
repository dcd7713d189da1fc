/*
 * Plain data holder for one reference-list record: its ID, object type and sequence ID, plus the
 * added and removed names, each with a length and a format resource ID.
 */
using System;

namespace Obrotro.IMA.Interop
{
    class ReferenceDetail
    {

        internal Int64 RefList_RecordID;
        internal int RefList_ObjectType;
        internal int NamesAdded_Len;
        internal string RefList_NamesAdded;
        internal Int64 RefList_FormatResId_Added;
        internal int NamesRemoved_Len;
        internal string RefList_NamesRemoved;
        internal Int64 RefList_FormatResId_Removed;
        internal int RefList_SeqID;
          
    }
}
