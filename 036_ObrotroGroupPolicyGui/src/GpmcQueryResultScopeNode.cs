/*
 * Represents one saved modeling result beneath the modeling root node of an MMC snap-in. The
 * constructor gives the node its own child container and resolves the wizard view model from it.
 * It then picks which results view the form view hosts, based on which HTML the view model holds.
 * Rename and Delete are the only standard verbs enabled. Both update the console first and then
 * raise an event, so the owning node can keep its list of result nodes in step.
 */
using System;

using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.ViewModel;
using Obrotro.GroupPolicy.Gui.Views;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Unity;

namespace Obrotro.GroupPolicy.Gui
{
    public class GpmcQueryResultScopeNode : ScopeNode
    {
        public event EventHandler ScopeNodeRemoved;
        public event EventHandler ScopeNodeRenamed;

        public IUnityContainer Container { get; private set; }
        public ModelingWizardViewModel ViewModel { get; private set; }

        public GpmcQueryResultScopeNode(IUnityContainer container)
            : base(true)
        {
            // A child container keeps this node's registrations apart from other result nodes. A
            // view model instance registered by the caller before resolving this node is the one
            // that resolves here.
            Container = container.CreateChildContainer();
            DisplayName = "Obrotro Group Policy Modeling";

            ViewModel = Container.Resolve<ModelingWizardViewModel>();
            EnabledStandardVerbs = StandardVerbs.Rename | StandardVerbs.Delete;

            RegisterFormViewDescriptions();
        }

        private void RegisterFormViewDescriptions()
        {
            // The split view is chosen when either computer or user HTML exists. A model holding
            // only ModelingHtmlResults gets the single results view.
            if (!string.IsNullOrEmpty(ViewModel.ModelingHtmlComputerResults) || !string.IsNullOrEmpty(ViewModel.ModelingHtmlUserResults))
                Container.RegisterInstance("HostedUserControlType", typeof(GpmcModelingSplitResultsView));
            else
                Container.RegisterInstance("HostedUserControlType", typeof(GpmcModelingResultsView));

            // This node's container is passed as the Tag of the only view description, alongside
            // the hosted control type registered just above.
            var resultsView = new FormViewDescription
                                  {
                                      ControlType = typeof(MmcFormViewHostControl),
                                      DisplayName = Strings.ModelingWizard_ResultsPageTitle,
                                      ViewType = typeof(FormView),
                                      Tag = Container
                                  };

            var viewDescriptionCollection = new ViewDescriptionCollection { resultsView };
            ViewDescriptions = viewDescriptionCollection;
        }

        protected override void OnRename(string newText, SyncStatus status)
        {
            base.OnRename(newText, status);

            // DisplayName is updated before listeners are told, so handlers already see the new
            // name.
            DisplayName = newText;
            OnScopeNodeRenamed(this);
        }

        protected override void OnDelete(SyncStatus status)
        {
            base.OnDelete(status);

            var messageBoxParameters = new MessageBoxParameters
                                           {
                                               Buttons = System.Windows.Forms.MessageBoxButtons.YesNo,
                                               Caption = Strings.GpmcQueryResultScopeNode_DeleteNodeCaption,
                                               Text = Strings.GpmcQueryResultScopeNode_DeleteNodeText,
                                               Icon = System.Windows.Forms.MessageBoxIcon.Question,
                                               DefaultButton = System.Windows.Forms.MessageBoxDefaultButton.Button1
                                           };

            // Only a Yes answer detaches the node from its parent and raises ScopeNodeRemoved. No
            // leaves the node in place.
            if (SnapIn.Console.ShowDialog(messageBoxParameters) == System.Windows.Forms.DialogResult.Yes)
            {
                Parent.Children.Remove(this);
                OnScopeNodeRemoved(this);
            }
        }

        private void OnScopeNodeRemoved(ScopeNode scopeNode)
        {
            // The event is raised with the node as sender and empty args; nothing happens when no
            // handler is attached.
            if (ScopeNodeRemoved != null)
                ScopeNodeRemoved(scopeNode, EventArgs.Empty);
        }

        private void OnScopeNodeRenamed(ScopeNode scopeNode)
        {
            if (ScopeNodeRenamed != null)
                ScopeNodeRenamed(scopeNode, EventArgs.Empty);
        }
    }
}
