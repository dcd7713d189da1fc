using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.DataModel
{
    /// <summary>The kind of group policy object a GPEdit/GPME scope edits.</summary>
    [Flags]
    public enum GpoType
    {
        ActiveDirectory = 1,
        ComputerLocalGpo = 2,
        UserLocalGpo = 4,
        ForeignDomainActiveDirectory = 8
    }

    /// <summary>A store of policies or templates that can be saved and read again.</summary>
    public interface IScope
    {
        void Save();

        void Refresh(bool force);
    }

    /// <summary>How the views of a scope are shown: where they run, whether they may change it, which versions show.</summary>
    public interface IScopeContext
    {
        bool IsWritable { get; }

        bool IsRunningInGPEdit { get; }

        bool IsSummaryView { get; }

        string VisibleVersions { get; }

        Phase Phase { get; }
    }

    public sealed class ScopeContext : IScopeContext
    {
        public ScopeContext()
        {
            VisibleVersions = "P=*";
        }

        public bool IsWritable { get; set; }

        public bool IsRunningInGPEdit { get; set; }

        public bool IsSummaryView { get; set; }

        public string VisibleVersions { get; set; }

        public Phase Phase { get; set; }
    }

    /// <summary>
    /// The policies of one phase of a policy document: the farm's document stream handed over by the host (saved back
    /// into it, then the host's save action runs), or, for a group policy object, the document kept for that object
    /// (see GpoDocumentPath). A document always holds the unfiltered policy.
    /// </summary>
    public sealed class Scope : IScope
    {
        public const string UnfilteredPolicyName = "Unfiltered";

        private readonly Stream _document;
        private readonly bool _useXml;
        private readonly System.Action _saveDocumentAction;
        private readonly string _path;
        private readonly bool _readOnly;

        public Scope(Stream document, Phase phase, bool useXml, System.Action saveDocumentAction)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }
            _document = document;
            Phase = phase;
            _useXml = useXml;
            _saveDocumentAction = saveDocumentAction;
            _readOnly = saveDocumentAction == null;
            FilterSets = new ObservableCollection<FilterSet>();
            Load();
        }

        public Scope(GpoType gpoType, string dsPath, Phase phase, bool readOnly)
        {
            GpoType = gpoType;
            Phase = phase;
            _useXml = true;
            _readOnly = readOnly;
            _path = GpoDocumentPath(gpoType, dsPath, phase);
            FilterSets = new ObservableCollection<FilterSet>();
            Load();
        }

        /// <summary>
        /// Where the document of a group policy object is kept: a folder per object (by its directory path, or "Local")
        /// under OBROTRO_GPO_ROOT, by default the local application data folder.
        /// </summary>
        public static string GpoDocumentPath(GpoType gpoType, string dsPath, Phase phase)
        {
            var root = Environment.GetEnvironmentVariable("OBROTRO_GPO_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obrotro", "GroupPolicy");
            }
            var name = string.IsNullOrEmpty(dsPath) ? "Local" : string.Concat(dsPath.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ',' || c == '=' ? '_' : c));
            return Path.Combine(root, name, (phase == Phase.Machine ? "Machine" : "User") + ".xml");
        }

        public GpoType GpoType { get; }

        public Phase Phase { get; }

        public Dispatcher Dispatcher { get; set; }

        public ObservableCollection<FilterSet> FilterSets { get; }

        /// <summary>A new policy of this scope; it joins the scope when committed.</summary>
        public FilterSet CreateFilterSet()
        {
            return new FilterSet(this);
        }

        public void DeleteFilterSet(FilterSet filterSet)
        {
            if (filterSet.IsUnfiltered)
            {
                throw new InvalidOperationException("The unfiltered policy cannot be deleted.");
            }
            FilterSets.Remove(filterSet);
        }

        public void Save()
        {
            if (_readOnly)
            {
                throw new InvalidOperationException("The policy document is read-only.");
            }
            if (_path != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                using (var file = File.Create(_path))
                {
                    PolicyDocument.Write(file, true, Phase, FilterSets);
                }
                return;
            }
            _document.Position = 0;
            _document.SetLength(0);
            PolicyDocument.Write(_document, _useXml, Phase, FilterSets);
            _document.Flush();
            _saveDocumentAction();
        }

        /// <summary>Reads the document again, dropping what was not saved.</summary>
        public void Refresh(bool force)
        {
            Load();
        }

        internal void CheckName(string name, FilterSet self)
        {
            if (FilterSets.Any(f => f != self && string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("A policy named " + name + " already exists.");
            }
        }

        internal void Add(FilterSet filterSet)
        {
            FilterSets.Add(filterSet);
        }

        private void Load()
        {
            FilterSets.Clear();
            if (_path != null)
            {
                if (File.Exists(_path))
                {
                    using (var file = File.OpenRead(_path))
                    {
                        PolicyDocument.Read(file, true, this);
                    }
                }
            }
            else if (_document.Length > 0)
            {
                _document.Position = 0;
                PolicyDocument.Read(_document, _useXml, this);
            }
            if (!FilterSets.Any(f => f.IsUnfiltered))
            {
                var unfiltered = new FilterSet(this) { Name = UnfilteredPolicyName, IsUnfiltered = true };
                FilterSets.Insert(0, unfiltered);
            }
        }
    }
}
