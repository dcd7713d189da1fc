/*
 * Copies all confirmed folders in one service call per pipeline record. It collects the paths of
 * every folder that EnumShouldProcessFolders yields into a single CopyFolderParams together with
 * the target path. It sends that batch to IFolderTasks.CopyFolder and writes the paths the service
 * passes through.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Copies folders into another folder of the same kind and writes the paths of the copies.
    /// </summary>
    [Cmdlet(VerbsCommon.Copy, ObrotroNouns.Folder, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(string))]
    [Example("C:\\PS>{0} Applications/Office Applications/Archive", 1)]
    [RelatedLink(typeof(MoveFolderCmdlet))]
    [RelatedLink(typeof(RenameFolderCmdlet))]
    public class CopyFolderCmdlet : GetFolderCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] FolderPath
        {
            get { return InputParams.FolderPath; }
            set { InputParams.FolderPath = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAFolder[] InputObject
        {
            get { return InputParams.InputFolder; }
            set { InputParams.InputFolder = value; }
        }

        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string ToFolderPath { get; set; }

        protected override void ProcessRecordInternal()
        {
            CopyFolderParams parameters = new CopyFolderParams { ParameterSetName = ParameterSetName, ToFolderPath = ToFolderPath };
            // ToArray runs all the confirmation prompts before the service call, and it lets the
            // count be checked next.
            parameters.Items = EnumShouldProcessFolders().Select(folder => folder.FolderPath).ToArray();
            // When no folder matched or was confirmed, the service is not called and nothing is
            // written.
            if (parameters.Items.Length == 0)
            {
                return;
            }

            TaskResults results = GetService<IFolderTasks>().CopyFolder(parameters);
            // The result of CheckImaError is not used. PassthruItems is written whatever it
            // returns.
            CheckImaError(results.ErrorItems);
            WriteObject(results.PassthruItems, true);
        }
    }
}
