// Stand-in for mmc.exe, the host of the MMC 3.0 managed snap-ins: loads a namespace extension under a primary node of
// the node type it extends and passes on the console's notifications (expand, refresh, rename, delete, actions, views).
using System;
using System.Linq;

namespace Microsoft.ManagementConsole.Advanced
{
    /// <summary>Runs namespace extensions in process.</summary>
    public sealed class SnapInHost
    {
        public SnapInHost() : this(new Console())
        {
        }

        public SnapInHost(Console console)
        {
            Console = console;
        }

        public Console Console { get; }

        /// <summary>Loads the extension under a node of the given type; the type must be one the extension declares.</summary>
        public void Load(NamespaceExtension extension, Guid nodeType)
        {
            var extended = extension.GetType().GetCustomAttributes(typeof(ExtendsNodeTypeAttribute), false)
                .Cast<ExtendsNodeTypeAttribute>().Select(a => a.NodeType);
            if (!extended.Contains(nodeType))
            {
                throw new ArgumentException("The snap-in does not extend node type " + nodeType.ToString("B") + ".", nameof(nodeType));
            }
            extension.PrimaryNode = new PrimaryScopeNode(nodeType, extension);
            extension.Load(Console);
        }

        public void Unload(SnapInBase snapIn) => snapIn.Unload();

        public void Expand(ScopeNode node) => node.Expand();

        public void Refresh(ScopeNode node) => node.Refresh();

        public void Rename(ScopeNode node, string newText) => node.Rename(newText);

        public void Delete(ScopeNode node) => node.Delete();

        public void Trigger(Action action) => action.Trigger();

        /// <summary>Shows the node's view at the given index (or its default view) and returns it.</summary>
        public View ShowView(ScopeNode node, int? index = null)
        {
            var description = node.ViewDescriptions[index ?? node.ViewDescriptions.DefaultIndex];
            var view = (View)Activator.CreateInstance(description.ViewType);
            view.ScopeNode = node;
            view.ViewDescriptionTag = description.Tag;
            Console.SelectedScopeNode = node;
            if (view is FormView formView && description is FormViewDescription formDescription)
            {
                var control = (System.Windows.Forms.Control)Activator.CreateInstance(formDescription.ControlType);
                formView.Control = control;
                ((IFormViewControl)control).Initialize(formView);
            }
            return view;
        }
    }
}
