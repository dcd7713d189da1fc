/*
 * Extends four MMC node types with an Active Directory policy view. On initialize, it works out
 * the policy phase from the primary node's type. If there is a phase, it builds a Unity container
 * holding a dialog host and that phase, then resolves an ADScopeNode from it and adds the node as
 * a child.
 */
using Obrotro.GroupPolicy.Utilities.Diagnostics;
using Obrotro.Console.CommonControls.DialogHost;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Unity;
using ResourceStrings = Obrotro.GroupPolicy.Gui.Resources.Strings;

namespace Obrotro.GroupPolicy.Gui
{
    [SnapInSettings("{B6410F03-3F1F-4d23-9E51-AB0C00A7C76B}",
        DisplayName = "Obrotro Extension to GPEdit",
        Description = "Obrotro Policy Manager",
        Vendor = "Obrotro Systems Inc.")]
    [ExtendsNodeType("{8FC0B73B-A0E1-11D1-A7D3-0000F87571E3}")]
    [ExtendsNodeType("{BEEE20C8-27BD-47e3-B315-4837E11C5B1A}")]
    [ExtendsNodeType("{D37CB93E-0DDC-4204-AA04-C3D70B01A7D8}")]
    [ExtendsNodeType("{8FC0B739-A0E1-11D1-A7D3-0000F87571E3}")]
    public class ADSnapin : NamespaceExtension
    {
        // Container for the unity container.
        private IUnityContainer UnityContainer { get; set; }

        public ADSnapin()
        {
        }

        /// <summary>
        /// Called when this extension is loaded.
        /// </summary>
        protected override void OnInitialize()
        {
            Tracer.Gui.Entry(Accessibility.Private, "ADSnapin", "OnInitialize");

            //Get the phase of the policy.
            var policyPhase = PolicyScopeResolver.ResolvePolicyScope(PrimaryNode.NodeType);

            // With no phase, this returns before the container is created, before the base call
            // and before the exit trace, so no node is added and UnityContainer stays null.
            if (policyPhase == Utilities.Phase.None)
            {
                return;
            }

            UnityContainer = new UnityContainer();
            UnityContainer.RegisterInstance<IDialogHost>(new MmcDialogHost(Console));

            // Registering the phase lets Unity fill the Phase parameter of ADScopeNode's
            // constructor on the next Resolve.
            UnityContainer.RegisterInstance(policyPhase);

            // The new node's constructor registers its host context, host resources and form view
            // in this same container.
            PrimaryNode.Children.Add(UnityContainer.Resolve<ADScopeNode>());

            base.OnInitialize();

            Tracer.Gui.Exit(Accessibility.Private, "ADSnapin", "OnInitialize");
        }

        /// <summary>
        /// Called when this extension is unloaded.
        /// </summary>
        /// <param name="status"></param>
        protected override void OnShutdown(AsyncStatus status)
        {
            base.OnShutdown(status);
        }
    }
}
