using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>A filter element of a policy together with its kind.</summary>
    public sealed class FilterNode
    {
        public FilterNode(IFilter filter, FilterDefinition definition)
        {
            Filter = filter;
            Definition = definition;
        }

        public IFilter Filter { get; }

        public FilterDefinition Definition { get; }
    }

    /// <summary>
    /// The filter elements of a policy. Adding and removing are recorded in the open transaction; a kind marked as a
    /// singleton can be added once, and element names are unique (case ignored).
    /// </summary>
    public sealed class FilterNodeCollection : IEnumerable<FilterNode>, INotifyPropertyChanged
    {
        private readonly List<FilterNode> _nodes = new List<FilterNode>();

        /// <summary>The kinds of filter elements a policy can hold.</summary>
        public IEnumerable<FilterDefinition> AvailableFilters
        {
            get { return FilterDefinition.All; }
        }

        public int Count => _nodes.Count;

        public FilterNode Add(IFilter filter)
        {
            var evidenceFilter = filter as EvidenceFilter;
            var definition = evidenceFilter == null ? null : FilterDefinition.ForEvidence(evidenceFilter.Evidence);
            if (definition == null)
            {
                throw new ArgumentException("The filter element is of no known kind.", nameof(filter));
            }
            if (definition.IsSingletonFilter && _nodes.Any(n => n.Definition == definition))
            {
                throw new InvalidOperationException("The policy already has a " + definition.LocalizedName + " filter.");
            }
            if (_nodes.Any(n => string.Equals(n.Filter.Name, filter.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("The policy already has a filter element named " + filter.Name + ".");
            }
            var node = new FilterNode(filter, definition);
            Insert(_nodes.Count, node);
            return node;
        }

        public bool Remove(FilterNode node)
        {
            var index = _nodes.IndexOf(node);
            if (index < 0)
            {
                return false;
            }
            _nodes.RemoveAt(index);
            Transaction.Record(() => Insert(index, node));
            OnChanged();
            return true;
        }

        internal void Insert(int index, FilterNode node)
        {
            _nodes.Insert(index, node);
            Transaction.Record(() => Remove(node));
            OnChanged();
        }

        internal void Clear()
        {
            foreach (var node in _nodes.ToList())
            {
                Remove(node);
            }
        }

        public IEnumerator<FilterNode> GetEnumerator() => _nodes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Count"));
        }
    }

    /// <summary>
    /// What policies and templates share: a name, a description, the phase, the settings (all known settings of the
    /// phase, keyed by name, most of them not configured) and the filter elements.
    /// </summary>
    public abstract class FilterSetBase : INotifyPropertyChanged
    {
        private string _name;
        private string _localizedName;
        private string _description;

        protected FilterSetBase(Phase phase)
        {
            Phase = phase;
            Settings = new Dictionary<string, SettingInstance>(StringComparer.OrdinalIgnoreCase);
            Filters = new FilterNodeCollection();
            foreach (var definition in SettingDefinition.Known.Where(d => (d.Phase & phase) != Phase.None))
            {
                Settings[definition.Name] = new SettingInstance(definition);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("A name is required.");
                }
                if (value.IndexOfAny(new[] { '\\', '/', '<', '>', '"' }) >= 0)
                {
                    throw new ArgumentException("A name cannot contain \\ / < > or \".");
                }
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string LocalizedName
        {
            get { return _localizedName ?? _name; }
            set
            {
                _localizedName = value;
                OnPropertyChanged("LocalizedName");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public Phase Phase { get; protected set; }

        public IDictionary<string, SettingInstance> Settings { get; }

        public FilterNodeCollection Filters { get; }

        /// <summary>True for the policy that applies to every connection; it has no filters and keeps its name.</summary>
        public bool IsUnfiltered { get; internal set; }

        /// <summary>Writes the edits into the policy or template they were made on, or adds a new one to its scope.</summary>
        public abstract void Commit();

        /// <summary>Returns the setting of the given name, adding it when the policy has none yet.</summary>
        internal SettingInstance GetOrAddSetting(string name)
        {
            SettingInstance setting;
            if (!Settings.TryGetValue(name, out setting))
            {
                setting = new SettingInstance(SettingDefinition.Get(name, Phase));
                Settings[name] = setting;
            }
            return setting;
        }

        /// <summary>Copies name, description, settings and filters from another filter set.</summary>
        internal void CopyFrom(FilterSetBase other, bool withFilters)
        {
            _name = other._name;
            _localizedName = other._localizedName;
            _description = other._description;
            IsUnfiltered = other.IsUnfiltered;
            foreach (var setting in other.Settings.Values)
            {
                GetOrAddSetting(setting.Definition.Name).CopyFrom(setting);
            }
            if (withFilters)
            {
                Filters.Clear();
                foreach (var node in other.Filters)
                {
                    Filters.Insert(Filters.Count, new FilterNode(CopyFilter(node.Filter), node.Definition));
                }
            }
            OnPropertyChanged(string.Empty);
        }

        internal static IFilter CopyFilter(IFilter filter)
        {
            var source = (EvidenceFilter)filter;
            var copy = new EvidenceFilter(source.Evidence) { Name = source.Name, Enabled = source.Enabled, Mode = source.Mode, Comment = source.Comment };
            if (source.Value != null)
            {
                copy.Value = source.Value;
            }
            return copy;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>A policy of a scope. BeginEdit gives a copy; Commit writes it back, or adds a new policy to the scope.</summary>
    public sealed class FilterSet : FilterSetBase
    {
        private FilterSet _original;

        internal FilterSet(Scope scope) : base(scope.Phase)
        {
            Scope = scope;
        }

        public Scope Scope { get; }

        public FilterSet BeginEdit()
        {
            var copy = new FilterSet(Scope) { _original = this };
            copy.CopyFrom(this, true);
            return copy;
        }

        public override void Commit()
        {
            if (_original != null)
            {
                Scope.CheckName(Name, _original);
                _original.CopyFrom(this, true);
                return;
            }
            Scope.CheckName(Name, null);
            Scope.Add(this);
        }
    }
}
