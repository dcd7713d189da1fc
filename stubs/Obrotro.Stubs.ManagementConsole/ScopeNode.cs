// Stand-in for the MMC 3.0 managed snap-in SDK (Microsoft.ManagementConsole): scope nodes, their children, standard
// verbs and the actions of the actions pane, with the notifications the console sends them (see SnapInHost).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    /// <summary>The console verbs a node can enable.</summary>
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Copy = 1,
        Delete = 2,
        Paste = 4,
        Print = 8,
        Properties = 16,
        Refresh = 32,
        Rename = 64
    }

    /// <summary>Status of an asynchronous notification (expand, refresh, shutdown).</summary>
    public class AsyncStatus
    {
        public bool IsComplete { get; private set; }

        /// <summary>
        /// In this stub, statusText and succeeded are ignored and only IsComplete is set; in MMC,
        /// the text is shown in the console's status area.
        /// </summary>
        public void Complete(string statusText, bool succeeded)
        {
            IsComplete = true;
        }
    }

    /// <summary>Status of a synchronous notification (rename, delete).</summary>
    public class SyncStatus
    {
    }

    /// <summary>A node of the scope tree.</summary>
    public class ScopeNode
    {
        private ViewDescriptionCollection _viewDescriptions = new ViewDescriptionCollection();

        public ScopeNode() : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            Children = new ScopeNodeCollection(this, null);
            ActionsPaneItems = new ActionsPaneItemCollection();
        }

        public bool HideExpandIcon { get; }

        public string DisplayName { get; set; }

        public ScopeNode Parent { get; internal set; }

        public SnapInBase SnapIn { get; internal set; }

        public ScopeNodeCollection Children { get; }

        public ActionsPaneItemCollection ActionsPaneItems { get; }

        public StandardVerbs EnabledStandardVerbs { get; set; }

        public ViewDescriptionCollection ViewDescriptions
        {
            get { return _viewDescriptions; }
            set { _viewDescriptions = value ?? new ViewDescriptionCollection(); }
        }

        public bool IsExpanded { get; private set; }

        protected virtual void OnExpand(AsyncStatus status)
        {
        }

        protected virtual void OnRefresh(AsyncStatus status)
        {
        }

        protected virtual void OnRename(string newText, SyncStatus status)
        {
        }

        protected virtual void OnDelete(SyncStatus status)
        {
        }

        internal void Expand()
        {
            // The console expands a node once; later expands only show the children already there.
            if (IsExpanded)
            {
                return;
            }
            IsExpanded = true;
            OnExpand(new AsyncStatus());
        }

        internal void Refresh()
        {
            // In this stub, calling it on a node without the Refresh verb throws; mmc.exe does not
            // offer Refresh on such a node, so OnRefresh is never reached there.
            if ((EnabledStandardVerbs & StandardVerbs.Refresh) == 0)
            {
                throw new InvalidOperationException("The node has not enabled the Refresh verb.");
            }
            OnRefresh(new AsyncStatus());
        }

        internal void Rename(string newText)
        {
            if ((EnabledStandardVerbs & StandardVerbs.Rename) == 0)
            {
                throw new InvalidOperationException("The node has not enabled the Rename verb.");
            }
            OnRename(newText, new SyncStatus());
        }

        internal void Delete()
        {
            if ((EnabledStandardVerbs & StandardVerbs.Delete) == 0)
            {
                throw new InvalidOperationException("The node has not enabled the Delete verb.");
            }
            OnDelete(new SyncStatus());
        }

        internal void Attach(ScopeNode parent, SnapInBase snapIn)
        {
            Parent = parent;
            SnapIn = snapIn;
            foreach (var child in Children)
            {
                child.Attach(this, snapIn);
            }
        }
    }

    /// <summary>The children of a scope node; adding a node sets its parent and snap-in.</summary>
    public sealed class ScopeNodeCollection : IEnumerable<ScopeNode>
    {
        private readonly List<ScopeNode> _items = new List<ScopeNode>();
        private readonly ScopeNode _owner;
        private readonly SnapInBase _snapIn;

        internal ScopeNodeCollection(ScopeNode owner, SnapInBase snapIn)
        {
            _owner = owner;
            _snapIn = snapIn;
        }

        public int Count => _items.Count;

        public ScopeNode this[int index] => _items[index];

        public void Add(ScopeNode node)
        {
            Insert(_items.Count, node);
        }

        public void Insert(int index, ScopeNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            if (node.Parent != null || _items.Contains(node))
            {
                throw new InvalidOperationException("The scope node already has a parent.");
            }
            _items.Insert(index, node);
            node.Attach(_owner, _owner != null ? _owner.SnapIn : _snapIn);
        }

        public bool Remove(ScopeNode node)
        {
            if (!_items.Remove(node))
            {
                return false;
            }
            node.Attach(null, null);
            return true;
        }

        public bool Contains(ScopeNode node) => _items.Contains(node);

        public int IndexOf(ScopeNode node) => _items.IndexOf(node);

        public IEnumerator<ScopeNode> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>An entry of the actions pane.</summary>
    public abstract class ActionsPaneItem
    {
    }

    public delegate void ActionEventHandler(object sender, ActionEventArgs e);

    /// <summary>Arguments of an action's Triggered event.</summary>
    public class ActionEventArgs : EventArgs
    {
        public ActionEventArgs(Action action, AsyncStatus status)
        {
            Action = action;
            Status = status;
        }

        public Action Action { get; }

        public AsyncStatus Status { get; }
    }

    /// <summary>An action of the actions pane; triggering it raises Triggered.</summary>
    public class Action : ActionsPaneItem
    {
        public Action(string displayName, string description)
        {
            DisplayName = displayName;
            Description = description;
        }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; } = true;

        public event ActionEventHandler Triggered;

        internal void Trigger()
        {
            if (!Enabled)
            {
                return;
            }
            // In this stub, a disabled action just does nothing when triggered; in MMC, a disabled
            // action is greyed out and cannot be chosen.
            Triggered?.Invoke(this, new ActionEventArgs(this, new AsyncStatus()));
        }
    }

    /// <summary>The actions a scope node shows in the actions pane.</summary>
    public sealed class ActionsPaneItemCollection : IEnumerable<ActionsPaneItem>
    {
        private readonly List<ActionsPaneItem> _items = new List<ActionsPaneItem>();

        public int Count => _items.Count;

        public ActionsPaneItem this[int index] => _items[index];

        public void Add(ActionsPaneItem item) => _items.Add(item);

        public bool Remove(ActionsPaneItem item) => _items.Remove(item);

        public void Clear() => _items.Clear();

        public IEnumerator<ActionsPaneItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
