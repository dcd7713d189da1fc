/*
 * Implements Get-XAFolder, which chooses folders by path or by passed-in folder objects,
 * optionally with Recurse, and writes the matching XAFolder objects. The properties store into the
 * base's InputParams. EnumFolders uses the parameter set name to decide which of those inputs to
 * read.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsCommon.Get, "XAFolder", DefaultParameterSetName = "ByFolderPath")]
    [XAOutputTypeAttribute(typeof(XAFolder))]
    public class GetFolderCmdlet : GetFolderCmdletBase
    {
        /// <summary>
        /// Optional in the default set, so Get-XAFolder can run with no arguments.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = "ByFolderPath", ValueFromPipelineByPropertyName = true)]
        public string[] FolderPath
        {
            get
            {
                return InputParams.FolderPath;
            }
            set
            {
                InputParams.FolderPath = value;
            }
        }

        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        public Obrotro.XenApp.Commands.XAFolder[] InputObject
        {
            get
            {
                return InputParams.InputFolder;
            }
            set
            {
                InputParams.InputFolder = value;
            }
        }

        [Parameter]
        public SwitchParameter Recurse
        {
            get
            {
                return InputParams.Recurse;
            }
            set
            {
                InputParams.Recurse = (bool)value;
            }
        }

        protected override void ProcessRecordInternal()
        {
            // The true argument enumerates the sequence, so each folder becomes a separate
            // pipeline object.
            WriteObject(EnumFolders(this, ParameterSetName), true);
        }
    }
}
