using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.Filters
{
    /// <summary>Whether a filter element lets a policy apply to the matching evidence or keeps it from applying.</summary>
    public enum Mode
    {
        Include = 0,
        Exclude = 1
    }

    /// <summary>One filter element of a policy: which connections (by one kind of evidence) the policy applies to.</summary>
    public interface IFilter : INotifyPropertyChanged
    {
        string Name { get; set; }

        bool Enabled { get; set; }

        Mode Mode { get; set; }

        /// <summary>One line describing the element, as the filter lists show it.</summary>
        string Synopsis { get; }

        /// <summary>True when the element matches the given evidence (kind of evidence to value).</summary>
        bool IsMatch(IDictionary<string, string> evidence);
    }

    /// <summary>The edit control of one kind of filter element: it builds a new element or edits the one given.</summary>
    public interface IFilterEdit
    {
        IFilter Filter { get; set; }
    }

    /// <summary>
    /// A filter element that compares one kind of evidence (the user, the client name, the client address, ...) with a
    /// value; "*" and "?" are wildcards, case is ignored. Property changes are recorded in the open transaction.
    /// </summary>
    public sealed class EvidenceFilter : IFilter
    {
        private string _name;
        private bool _enabled;
        private Mode _mode;
        private string _value;
        private string _comment;

        public EvidenceFilter(string evidence)
        {
            Evidence = evidence;
        }

        /// <summary>The kind of evidence the element compares, e.g. "User".</summary>
        public string Evidence { get; }

        public string Name
        {
            get { return _name; }
            set { Change(ref _name, value, "Name"); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { Change(ref _enabled, value, "Enabled"); }
        }

        public Mode Mode
        {
            get { return _mode; }
            set { Change(ref _mode, value, "Mode"); }
        }

        /// <summary>The value compared with the evidence.</summary>
        public string Value
        {
            get { return _value; }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException("A filter element needs a value.");
                }
                Change(ref _value, value, "Value");
            }
        }

        public string Comment
        {
            get { return _comment; }
            set { Change(ref _comment, value, "Comment"); }
        }

        public string Synopsis
        {
            get { return (Mode == Mode.Include ? "Allow " : "Deny ") + Evidence + " " + Value; }
        }

        public bool IsMatch(IDictionary<string, string> evidence)
        {
            string actual;
            if (Value == null || evidence == null || !evidence.TryGetValue(Evidence, out actual) || actual == null)
            {
                return false;
            }
            var pattern = "^" + System.Text.RegularExpressions.Regex.Escape(Value).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            return System.Text.RegularExpressions.Regex.IsMatch(actual, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Change<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            var old = field;
            field = value;
            var property = GetType().GetProperty(name);
            Transaction.Record(() => property.SetValue(this, old));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            if (name != "Synopsis")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Synopsis"));
            }
        }
    }

    /// <summary>
    /// One kind of filter element: the evidence it compares, its name in the lists, the edit control that builds and
    /// edits it, and whether a policy holds at most one element of the kind.
    /// </summary>
    public sealed class FilterDefinition
    {
        private FilterDefinition(string evidence, string localizedName, bool isSingletonFilter)
        {
            Evidence = evidence;
            LocalizedName = localizedName;
            IsSingletonFilter = isSingletonFilter;
        }

        /// <summary>The kinds of evidence a policy can be filtered by, as the modeling wizard collects them.</summary>
        public static readonly IList<FilterDefinition> All = new List<FilterDefinition>
        {
            new FilterDefinition("User", "User or group", false),
            new FilterDefinition("ClientName", "Client name", false),
            new FilterDefinition("ClientIPAddress", "Client IP address", false),
            new FilterDefinition("WorkerGroup", "Worker group", false),
            new FilterDefinition("AccessGateway", "Access Gateway", true),
            new FilterDefinition("BranchRepeater", "Branch Repeater", true),
        }.AsReadOnly();

        public string Evidence { get; }

        public string LocalizedName { get; }

        public bool IsSingletonFilter { get; }

        /// <summary>The edit control (a UserControl implementing IFilterEdit) that the editors resolve.</summary>
        public Type EditControl
        {
            get { return typeof(Obrotro.GroupPolicy.Gui.Views.EditControls.EvidenceFilterEditControl); }
        }

        public static FilterDefinition ForEvidence(string evidence)
        {
            return All.FirstOrDefault(d => string.Equals(d.Evidence, evidence, StringComparison.OrdinalIgnoreCase));
        }

        public IFilter CreateFilter()
        {
            return new EvidenceFilter(Evidence);
        }
    }
}
