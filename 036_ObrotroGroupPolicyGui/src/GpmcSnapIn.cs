/*
 * Extends a single MMC node type. On initialize it calls the base first, then builds a Unity
 * container holding a dialog host and the console. From that container it resolves a GpmcScopeNode
 * and adds it under the primary node, with no phase check.
 */
using Obrotro.Console.CommonControls.DialogHost;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using Unity;
using ResourceStrings = Obrotro.GroupPolicy.Gui.Resources.Strings;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// This class defines GpmcSnapIn class
    /// </summary>
    [SnapInSettings("{87D1C2D4-B198-4f93-A6D0-255154315C21}",
        DisplayName = "Obrotro Extension to GPMC",
        Description = "Obrotro Policy Manager",
        Vendor = "Obrotro Systems Inc.")]
    [ExtendsNodeType("{1104FFC4-A968-4704-B143-9C867AAADBED}")]
    public class GpmcSnapIn : NamespaceExtension
    {
        public GpmcSnapIn()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UnityContainer = new UnityContainer();
            UnityContainer.RegisterInstance<IDialogHost>(new MmcDialogHost(Console));
            // This makes the console itself resolvable from the container.
            UnityContainer.RegisterInstance(Console);
            PrimaryNode.Children.Add(UnityContainer.Resolve<GpmcScopeNode>());
        }

        /// <summary>
        /// This is null until OnInitialize runs.
        /// </summary>
        private UnityContainer UnityContainer { get; set; }
    }
}
