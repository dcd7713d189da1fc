// Stand-in for the MMC 3.0 managed snap-in SDK (Microsoft.ManagementConsole): view descriptions and the form view,
// which hosts a Windows Forms control that implements IFormViewControl.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    /// <summary>Describes one view of a scope node's result pane.</summary>
    public abstract class ViewDescription
    {
        public string DisplayName { get; set; }

        public Type ViewType { get; set; }

        public object Tag { get; set; }
    }

    /// <summary>Describes a form view: the view type and the control it hosts.</summary>
    public sealed class FormViewDescription : ViewDescription
    {
        public FormViewDescription()
        {
        }

        public FormViewDescription(Type controlType)
        {
            ControlType = controlType;
        }

        public Type ControlType { get; set; }
    }

    /// <summary>The views a scope node offers; DefaultIndex is the one shown when the node is selected.</summary>
    public sealed class ViewDescriptionCollection : IEnumerable<ViewDescription>
    {
        private readonly List<ViewDescription> _items = new List<ViewDescription>();

        public int Count => _items.Count;

        public ViewDescription this[int index] => _items[index];

        public int DefaultIndex { get; set; }

        public void Add(ViewDescription description) => _items.Add(description);

        public IEnumerator<ViewDescription> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A view in the result pane, bound to the scope node it shows.</summary>
    public abstract class View
    {
        public ScopeNode ScopeNode { get; internal set; }

        public SnapInBase SnapIn => ScopeNode?.SnapIn;

        public object ViewDescriptionTag { get; internal set; }

        /// <summary>Makes the console select another scope node.</summary>
        public void SelectScopeNode(ScopeNode scopeNode)
        {
            if (scopeNode == null)
            {
                throw new ArgumentNullException(nameof(scopeNode));
            }
            var console = SnapIn?.Console;
            if (console != null)
            {
                console.SelectedScopeNode = scopeNode;
            }
        }
    }

    /// <summary>A view that hosts a Windows Forms control.</summary>
    public class FormView : View
    {
        public System.Windows.Forms.Control Control { get; internal set; }
    }

    /// <summary>Implemented by the control a form view hosts; the view hands itself over once the control exists.</summary>
    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }
}
