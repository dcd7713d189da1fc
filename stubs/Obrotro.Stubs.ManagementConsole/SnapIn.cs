// Stand-in for the MMC 3.0 managed snap-in SDK (Microsoft.ManagementConsole): the snap-in attributes and the namespace
// extension base that 036's GPEdit/GPMC extensions derive from. A host (SnapInHost) loads an extension under a primary
// node of a given node type, as mmc.exe does when it expands an extended node.
using System;

namespace Microsoft.ManagementConsole
{
    /// <summary>Registration settings of a snap-in: its CLSID and the names shown in the console.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid)
        {
            Guid = new Guid(guid);
        }

        public Guid Guid { get; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string Vendor { get; set; }
    }

    /// <summary>The node type (GUID) of another snap-in's node that a namespace extension extends.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ExtendsNodeTypeAttribute : Attribute
    {
        public ExtendsNodeTypeAttribute(string nodeType)
        {
            NodeType = new Guid(nodeType);
        }

        public Guid NodeType { get; }
    }

    /// <summary>Base of every snap-in: the console it runs in.</summary>
    public abstract class SnapInBase
    {
        public Advanced.Console Console { get; internal set; }

        internal void Load(Advanced.Console console)
        {
            Console = console;
            OnInitialize();
        }

        internal void Unload()
        {
            OnShutdown(new AsyncStatus());
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnShutdown(AsyncStatus status)
        {
        }
    }

    /// <summary>A snap-in that adds scope nodes under a node of another snap-in.</summary>
    public abstract class NamespaceExtension : SnapInBase
    {
        public PrimaryScopeNode PrimaryNode { get; internal set; }
    }

    /// <summary>The extended snap-in's node under which a namespace extension adds its children.</summary>
    public sealed class PrimaryScopeNode
    {
        internal PrimaryScopeNode(Guid nodeType, SnapInBase snapIn)
        {
            NodeType = nodeType;
            Children = new ScopeNodeCollection(null, snapIn);
        }

        public Guid NodeType { get; }

        public ScopeNodeCollection Children { get; }
    }
}
