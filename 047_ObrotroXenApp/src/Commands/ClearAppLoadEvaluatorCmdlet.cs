/*
 * Defines the Clear-XAApplicationLoadEvaluator cmdlet. It supplies only parameters: browser names
 * or application objects go into the inherited InputParams, and PassThru goes into InputPassThru.
 * The record processing comes from AttachAppLoadEvaluatorCmdletBase, which picks its route from
 * the parameter set bound here.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Service;

    /// <summary>
    /// Clears the load evaluator assigned to an existing XenApp application
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, "XAApplicationLoadEvaluator", DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    public class ClearAppLoadEvaluatorCmdlet : AttachAppLoadEvaluatorCmdletBase
    {
        /// <summary>
        /// Belongs to the default Name set. ValidateNotNullOrEmpty rejects a null or empty array,
        /// and any null or empty name in it.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true,
            ParameterSetName = ObrotroParameterSets.Name)]
        [ValidateNotNullOrEmpty]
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
        /// Belongs to the Object set. ValidateNotNull refuses a null array, while an empty array
        /// reaches the base and writes nothing.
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
        /// Optional in both sets. The switch value is stored in InputPassThru for the inherited
        /// processing to read.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get
            {
                return InputPassThru;
            }
            set
            {
                InputPassThru = value;
            }
        }
    }


}
