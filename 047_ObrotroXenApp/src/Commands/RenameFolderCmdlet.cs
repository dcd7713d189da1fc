/*
 * Renames one folder, given by its path, to NewName through the folder service once ShouldProcess
 * confirms the path. With PassThru, it writes the items the service returns, one at a time.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Renames a folder. With PassThru it writes the folder's new path.
    /// </summary>
    [Cmdlet(VerbsCommon.Rename, ObrotroNouns.Folder, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(string))]
    [Example("C:\\PS>{0} WorkerGroups/Office Finance", 1)]
    [RelatedLink(typeof(MoveFolderCmdlet))]
    [RelatedLink(typeof(CopyFolderCmdlet))]
    public class RenameFolderCmdlet : ObrotroCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string FolderPath { get; set; }

        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string NewName { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            // Confirmation comes before the verbose message, so a declined or WhatIf run writes no
            // renaming line and sends nothing.
            if (!ShouldProcess(FolderPath))
            {
                return;
            }
            WriteVerbose(LocalizedStrings.RenamingTo(NewName));
            RenameFolderParams parameters = new RenameFolderParams { ParameterSetName = ParameterSetName, FolderPath = FolderPath, NewName = NewName };
            TaskResults results = GetService<IFolderTasks>().RenameFolder(parameters);
            // CheckImaError is called first, so errors are reported even without PassThru. The
            // output is written only when no errors are reported.
            if (CheckImaError(results.ErrorItems) && PassThru)
            {
                WriteObject(results.PassthruItems, true);
            }
        }
    }
}
