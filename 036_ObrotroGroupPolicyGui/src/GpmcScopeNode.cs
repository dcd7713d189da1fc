/*
 * Provides the root modeling node of the snap-in, hosting one default form view. When the node is
 * expanded, an actions-pane item is added that runs the modeling wizard in its own child
 * container. If the wizard produced any HTML, a result node is built around the wizard's view
 * model and inserted into Children by display name. It is also tracked in LiveChildren and then
 * selected. The node subscribes to the child's rename and remove events so LiveChildren stays
 * consistent with what the console shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.Windows.Controls;
using Microsoft.ManagementConsole;
using Unity;

namespace Obrotro.GroupPolicy.Gui
{
    public class GpmcScopeNode : ScopeNode
    {
        public GpmcScopeNode(IUnityContainer container)
        {
            // The host context dictionary, HostResources and the hosted control type all live in
            // this child container. Every container created from it below inherits them.
            Container = container.CreateChildContainer();
            DisplayName = Strings.GpmcScopeNode_DisplayName;
            Container.RegisterInstance<IDictionary<string, object>>("hostContext", new Dictionary<string, object>());
            Container.RegisterInstance(new HostResources());

            RegisterFormViewDescriptions();

            LiveChildren = new ObservableCollection<GpmcQueryResultScopeNode>();
            var convert = new BooleanNotConverter();

        }

        public void SelectChildScopeNode(ScopeNode scopeNode)
        {
            var control = Container.Resolve<MmcFormViewHostControl>();
            control.SelectScopeNode(scopeNode);
        }

        public ObservableCollection<GpmcQueryResultScopeNode> LiveChildren { get; private set; }
        private IUnityContainer Container { get; set; }

        private void AddActions()
        {
            var modelingWizardAction = new Microsoft.ManagementConsole.Action(Strings.GpmcScopeNode_ModelingWizardActionDisplayName, Strings.GpmcScopeNode_ModelingWizardActionDescription);
            modelingWizardAction.Triggered += InvokeWizardAction;
            ActionsPaneItems.Add(modelingWizardAction);
        }

        private void InvokeWizardAction(object sender, ActionEventArgs e)
        {
            // The wizard gets a separate child container marked as running inside GPMC. This
            // container is distinct from the one the result node is later built from.
            var modelingChildContainer = Container.CreateChildContainer();

            var modelingScopeContext = new ModelingScopeContext
                                           {
                                               IsRunningInGpmc = true
                                           };
            modelingChildContainer.RegisterInstance(modelingScopeContext);
            var modelingWizard = modelingChildContainer.Resolve<ModelingWizard>();
            modelingChildContainer.Resolve<IDialogHost>().ShowDialog(modelingWizard);

            // Nothing is added when all three HTML outputs are empty after the dialog returns.
            if (string.IsNullOrEmpty(modelingWizard.ViewModel.ModelingHtmlResults) &&
                string.IsNullOrEmpty(modelingWizard.ViewModel.ModelingHtmlComputerResults) &&
                string.IsNullOrEmpty(modelingWizard.ViewModel.ModelingHtmlUserResults))
            {
                return;
            }

            var childContainer = Container.CreateChildContainer();
            // Registering the wizard's view model lets the result node's constructor resolve this
            // exact instance.
            childContainer.RegisterInstance(modelingWizard.ViewModel);

            var querySnapin = childContainer.Resolve<GpmcQueryResultScopeNode>();

            // This replaces the default name set in the result node's constructor. It must come
            // before insertion, because sorting compares DisplayName.
            querySnapin.DisplayName = modelingWizard.ViewModel.ResultNodeName;

            querySnapin.ScopeNodeRemoved += scopeNode_ChildScopeNodeRemoved;
            querySnapin.ScopeNodeRenamed += scopeNode_ChildScopeNodeRenamed;

            InsertChildInSortedOrder(querySnapin);
            LiveChildren.Add(querySnapin);

            SelectChildScopeNode(querySnapin);
        }

        /// <summary>
        /// The new node goes before the first child whose name compares equal or higher under the
        /// current culture. For example, with "Alpha" and "Gamma" present, "Beta" is skipped past
        /// "Alpha" and inserted at index 1. If every existing name sorts lower, the loop never
        /// inserts and the Contains check appends the node at the end.
        /// </summary>
        private void InsertChildInSortedOrder(ScopeNode scopeNode)
        {
            //If no Nodes are present, directly add the child.
            if (Children.Count == 0)
            {
                Children.Add(scopeNode);
                return;
            }

            for (var i = 0; i < Children.Count; i++)
            {
                int result = string.Compare(Children[i].DisplayName, scopeNode.DisplayName, CultureInfo.CurrentCulture,
                                            CompareOptions.StringSort);

                // Only a strictly smaller existing name is skipped, so a duplicate name lands
                // before its twin.
                if (result != 0 && result <= 0) continue;
                Children.Insert(i, scopeNode);
                break;
            }

            if (!Children.Contains(scopeNode))
                Children.Add(scopeNode);
        }

        /// <summary>
        /// Re-inserts a renamed child at its position so that the live children report the change
        /// </summary>
        private void scopeNode_ChildScopeNodeRenamed(object sender, EventArgs e)
        {
            // Senders of any other type are ignored. Only LiveChildren is touched, and the node
            // keeps its place in Children.
            var querySnapin = sender as GpmcQueryResultScopeNode;

            if (querySnapin != null)
            {
                int oldIndex = LiveChildren.IndexOf(querySnapin);
                if (oldIndex > -1)
                {
                    LiveChildren.Remove(querySnapin);
                    LiveChildren.Insert(oldIndex, querySnapin);
                }
            }
        }

        private void scopeNode_ChildScopeNodeRemoved(object sender, EventArgs e)
        {
            var querySnapin = sender as GpmcQueryResultScopeNode;

            // The child has already removed itself from Children before raising the event, so only
            // LiveChildren needs updating here.
            if (querySnapin != null)
                LiveChildren.Remove(querySnapin);
        }

        private void RegisterFormViewDescriptions()
        {
            Container.RegisterInstance("HostedUserControlType", typeof(GpmcModelingView));
            var modelingView = new FormViewDescription
                                   {
                                       ControlType = typeof(MmcFormViewHostControl),
                                       DisplayName = "Obrotro Group Policy Modeling Results",
                                       ViewType = typeof(FormView),
                                       Tag = Container
                                   };

            ViewDescriptions.Add(modelingView);
            // Index 0 is this single modeling view, which makes it the view shown by default.
            ViewDescriptions.DefaultIndex = 0;
        }

        protected override void OnExpand(AsyncStatus status)
        {
            base.OnExpand(status);

            // The wizard action is added to the actions pane from the expand callback rather than
            // from the constructor.
            AddActions();
        }
    }
}
