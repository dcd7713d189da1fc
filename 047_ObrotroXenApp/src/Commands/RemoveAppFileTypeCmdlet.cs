/*
 * Implements Remove-XAApplicationFileType on top of SetAppFileTypeCmdletBase. Applications are
 * selected by browser name or by object, and FileTypeNames holds the file types to take off them.
 * The class only binds parameters into InputParams. IsAddCmdlet returns false to mark this as the
 * removing counterpart within the shared base.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Collections.Generic;
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsCommon.Remove, "XAApplicationFileType", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(XAApplication))]
    public class RemoveAppFileTypeCmdlet : SetAppFileTypeCmdletBase
    {

        [Alias("Name")]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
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

        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        public Obrotro.XenApp.Commands.XAApplication[] InputObject
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }

        /// <summary>
        /// Mandatory in both parameter sets and positional at 1, so the file type names can follow
        /// the application names without a parameter name. The alias lets piped objects with a
        /// FileTypeName property bind.
        /// </summary>
        [Alias("FileTypeName")]
        [ValidateNotNull]
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        public string[] FileTypeNames { get { return InputParams.FileTypeName; } set { InputParams.FileTypeName = value; } }

        [Parameter]
        public SwitchParameter PassThru
        {
            get
            {
                return InputPassThru;
            }
            set
            {
                InputPassThru = (bool)value;
            }
        }

        /// <summary>
        /// Fixed at false for this cmdlet; the add counterpart built on the same base is the one
        /// that would return true.
        /// </summary>
        protected override bool IsAddCmdlet
        {
            get { return false; }
        }
    }
}
