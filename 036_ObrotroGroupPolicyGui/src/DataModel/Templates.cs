using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using Obrotro.GroupPolicy.Utilities;

namespace Obrotro.GroupPolicy.DataModel.Templates
{
    /// <summary>What to do when a new template has the name of an existing one.</summary>
    public enum CollisionAction
    {
        Fail,
        Replace,
        AutoRename
    }

    /// <summary>
    /// A named set of settings (no filters) that new policies start from. Templates shipped with the product are
    /// read-only. BeginEdit gives a copy; Commit writes it back, or adds a new template to the template scope.
    /// </summary>
    public sealed class Template : FilterSetBase
    {
        private Template _original;

        internal Template(TemplateScope scope, Phase phase) : base(phase)
        {
            Scope = scope;
        }

        public TemplateScope Scope { get; }

        public bool ReadOnly { get; internal set; }

        /// <summary>The template a new template replaces when committed (a Replace collision).</summary>
        internal Template Replaces { get; set; }

        public Template BeginEdit()
        {
            if (ReadOnly)
            {
                throw new InvalidOperationException("The template " + LocalizedName + " is read-only.");
            }
            var copy = new Template(Scope, Phase) { _original = this };
            copy.CopyFrom(this, false);
            return copy;
        }

        public override void Commit()
        {
            if (_original != null)
            {
                _original.CopyFrom(this, false);
                return;
            }
            if (Replaces != null)
            {
                Scope.Templates.Remove(Replaces);
                Replaces = null;
            }
            if (Scope.Templates.Any(t => string.Equals(t.Name, Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException("A template named " + Name + " already exists.");
            }
            Scope.Templates.Add(this);
        }
    }

    /// <summary>
    /// The templates: those shipped with the product (read-only) and those the administrator saved, kept in the file
    /// Templates.xml under OBROTRO_GPO_ROOT (by default the local application data folder).
    /// </summary>
    public sealed class TemplateScope : IScope
    {
        internal TemplateScope(string path)
        {
            Path = path;
            Templates = new ObservableCollection<Template>();
            Load();
        }

        public string Path { get; }

        public ObservableCollection<Template> Templates { get; }

        public void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            using (var file = File.Create(Path))
            {
                PolicyDocument.Write(file, true, Phase.Machine | Phase.User, Templates.Where(t => !t.ReadOnly));
            }
        }

        public void Refresh(bool force)
        {
            Load();
        }

        private void Load()
        {
            Templates.Clear();
            if (Path == null || !File.Exists(Path))
            {
                return;
            }
            using (var file = File.OpenRead(Path))
            {
                foreach (var element in PolicyDocument.ReadFilterSetElements(file, true))
                {
                    var phase = (Phase)Enum.Parse(typeof(Phase), element.GetAttribute("phase"));
                    var template = new Template(this, phase);
                    PolicyDocument.ReadFilterSet(element, template);
                    Templates.Add(template);
                }
            }
        }
    }

    /// <summary>Loads the templates and makes policies from templates and templates from policies.</summary>
    public static class TemplateManager
    {
        private static TemplateScope _scope;

        /// <summary>The template scope, loaded once per process and shared by every view.</summary>
        public static TemplateScope LoadTemplates()
        {
            if (_scope == null)
            {
                var root = Environment.GetEnvironmentVariable("OBROTRO_GPO_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obrotro", "GroupPolicy");
                }
                _scope = new TemplateScope(System.IO.Path.Combine(root, "Templates.xml"));
            }
            return _scope;
        }

        /// <summary>The templates of a template file (the XML form of a policy document), not part of any scope.</summary>
        public static System.Collections.Generic.IList<Template> ReadTemplateFile(Stream stream)
        {
            var detached = new TemplateScope(null);
            var result = new System.Collections.Generic.List<Template>();
            foreach (var element in PolicyDocument.ReadFilterSetElements(stream, true))
            {
                var template = new Template(detached, (Phase)Enum.Parse(typeof(Phase), element.GetAttribute("phase")));
                PolicyDocument.ReadFilterSet(element, template);
                result.Add(template);
            }
            return result;
        }

        /// <summary>Writes one template as a template file.</summary>
        public static void WriteTemplateFile(Stream stream, Template template)
        {
            PolicyDocument.Write(stream, true, template.Phase, new[] { template });
        }

        /// <summary>A new policy of the scope with the template's settings of the scope's phase; committed by the caller.</summary>
        public static FilterSetBase Apply(string name, Template template, Scope scope)
        {
            var filterSet = scope.CreateFilterSet();
            filterSet.Name = name;
            filterSet.Description = template.Description;
            foreach (var setting in template.Settings.Values.Where(s => (s.Definition.Phase & scope.Phase) != Phase.None))
            {
                filterSet.GetOrAddSetting(setting.Definition.Name).CopyFrom(setting);
            }
            return filterSet;
        }

        /// <summary>A new template with the settings of a policy or template; committed by the caller.</summary>
        public static FilterSetBase Create(string name, FilterSetBase source)
        {
            var template = new Template(LoadTemplates(), source.Phase) { Name = name, Description = source.Description };
            foreach (var setting in source.Settings.Values)
            {
                template.GetOrAddSetting(setting.Definition.Name).CopyFrom(setting);
            }
            return template;
        }

        /// <summary>
        /// As Create, asking collisionFunction what to do when a template of that name exists: Fail gives null,
        /// Replace replaces it on commit (not allowed for read-only ones), AutoRename appends the first free " (n)".
        /// </summary>
        public static Template Create(string name, FilterSetBase source, Func<Template, CollisionAction> collisionFunction)
        {
            var scope = LoadTemplates();
            var existing = scope.Templates.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            Template replaces = null;
            if (existing != null)
            {
                switch (collisionFunction(existing))
                {
                    case CollisionAction.Fail:
                        return null;
                    case CollisionAction.Replace:
                        if (existing.ReadOnly)
                        {
                            throw new InvalidOperationException("The template " + existing.LocalizedName + " is read-only and cannot be replaced.");
                        }
                        replaces = existing;
                        break;
                    case CollisionAction.AutoRename:
                        name = Enumerable.Range(2, scope.Templates.Count + 1).Select(i => name + " (" + i + ")")
                            .First(n => !scope.Templates.Any(t => string.Equals(t.Name, n, StringComparison.OrdinalIgnoreCase)));
                        break;
                }
            }
            var template = (Template)Create(name, source);
            template.Replaces = replaces;
            return template;
        }
    }
}
