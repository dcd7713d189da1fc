using System;

namespace Obrotro.IMA.SubSystems
{
    /// <summary>
    /// The stored settings of a worker group: where it sits and which servers, server groups
    /// (SIDs) and OUs (GUIDs) it holds.
    /// </summary>
    public class WorkerGroupInfo : ImaCustomData
    {
        public String Name { get; set; }
        public String Description { get; set; }
        public UInt64 FolderID { get; set; }
        public UInt64[] ServerUIDs { get; set; }
        public String[] ServerGroups { get; set; }
        public String[] OUs { get; set; }
    }

    public class WorkerGroup : ImaCustomData
    {
        public UInt64 UID { get; set; }
        public WorkerGroupInfo Data { get; set; }
    }

    public class WorkerGroupFolder : ImaCustomData
    {
        public UInt64 UID { get; set; }
        public String Name { get; set; }
        public UInt64 ParentFolderID { get; set; }
        public UInt64[] SubFolderUIDs { get; set; }
        public UInt64[] WorkerGroupUIDs { get; set; }
    }

    /// <summary>
    /// One server of a worker group as resolved by the farm; Location holds the OU GUID for
    /// servers that come from an OU.
    /// </summary>
    public class WorkerGroupServer : ImaCustomData
    {
        public String Name { get; set; }
        public String Location { get; set; }
        public WorkerGroupType Type { get; set; }
    }

    public class WorkerGroupView : ImaCustomData
    {
        public String Name { get; set; }
        public WorkerGroupServer[] Servers { get; set; }
    }

    /// <summary>
    /// A file transfer job of the distribution subsystem, queued on a host for a subsystem.
    /// </summary>
    public class DistributionJob : ImaCustomData
    {
        public UInt64 JobId { get; set; }
        public SubSystemId SubSystem { get; set; }
        public String SourceFilePathName { get; set; }
        public String DestFilePathName { get; set; }
    }
}
