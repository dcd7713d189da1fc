/*
 * Defines the Add-XAApplicationWorkerGroup cmdlet, which takes applications either by browser name
 * or as objects, together with the worker group names to add. Every parameter reads from and
 * writes straight into the inherited InputParams, so the class holds no state of its own. The
 * IsAddCmdlet override selects the add behaviour of SetAppWorkerGroupCmdletBase, where the
 * processing is inherited from.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Service;

    [Cmdlet(VerbsCommon.Add, "XAApplicationWorkerGroup", DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    public class AddAppWorkerGroupCmdlet : SetAppWorkerGroupCmdletBase
    {
        /// <summary>
        /// Belongs to the Name parameter set, the default. Pipeline objects can bind it through a
        /// BrowserName or Name property.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true,
            ParameterSetName = ObrotroParameterSets.Name)]
        [Alias("Name")]
        public string[] BrowserName
        {
            get
            {
                return InputParams.Name;
            }
            set
            {
                InputParams.Name = value;
            }
        }

        /// <summary>
        /// Belongs to the Object parameter set. ValidateNotNull rejects a null array before the
        /// setter stores it in InputParams.InputApp.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAApplication[] InputObject
        {
            get
            {
                return InputParams.InputApp;
            }
            set
            {
                InputParams.InputApp = value;
            }
        }


        /// <summary>
        /// This parameter names no parameter set, so it is mandatory in both sets. Position 1 puts
        /// it after the browser name.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        [Alias("WorkerGroupName")]
        [ValidateNotNull]
        public string[] WorkerGroupNames
        {
            get
            {
                return InputParams.WorkerGroup;
            }
            set
            {
                InputParams.WorkerGroup = value;
            }
        }

        /// <summary>
        /// Returning true marks this cmdlet as the add variant of the shared worker-group base.
        /// </summary>
        protected override bool IsAddCmdlet
        {
            get { return true; }
        }
    }
}
