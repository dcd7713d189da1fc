/*
 * Renames one load evaluator. The single name or object the user gives is wrapped in a one-element
 * array for the inherited input. NewName is written straight into the inherited LoadEvaluator
 * template as its name.
 */
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [XAOutputTypeAttribute(typeof(XALoadEvaluator))]
    [Cmdlet(VerbsCommon.Rename, "XALoadEvaluator", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class RenameLoadEvaluatorCmdlet : SetLoadEvaluatorCmdletBase
    {
        #region Parameters
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        [Alias("Name")]
        public string LoadEvaluatorName
        {
            // Reads back element 0 of that array, and returns null before anything has bound.
            get { return InputName == null ? null : InputName[0]; }
            set { InputName = new string[] { value }; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull()]
        public XALoadEvaluator InputObject
        {
            get { return InputLoadEvaluator == null ? null : InputLoadEvaluator[0]; }
            set { InputLoadEvaluator = new XALoadEvaluator[] { value }; }
        }

        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        public string NewName
        {
            // NewName has no field of its own but lives in the template, so the rename is just a
            // change to the template's name.
            get { return LoadEvaluator.LoadEvaluatorName; }
            set { LoadEvaluator.LoadEvaluatorName = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
        #endregion
    }
}
