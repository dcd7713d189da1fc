/*
 * Implements New-XAFolder. After ShouldProcess accepts the path, one folder is created through the
 * folder service and errors are checked. The new folder is then looked up by its returned path and
 * written out.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;
    using Obrotro.XenApp.Core;

    [CmdletAttribute(VerbsCommon.New, "XAFolder", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(string))]
    public class NewFolderCmdlet : ObrotroCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string FolderPath { get; set;}

        [Parameter]
        public SwitchParameter CopyPrivilegesFromParent { get; set;}

        [Parameter]
        public SwitchParameter Force { get; set; }

        protected override void ProcessRecordInternal()
        {
            // If ShouldProcess declines, as under -WhatIf, the method returns before the folder
            // service is even requested.
            if (ShouldProcess(FolderPath) == false)
            {
                return;
            }
            var ras = GetService<IFolderTasks>();

            NewFolderParams ps = new NewFolderParams();
            ps.FolderPath = new string[] { FolderPath };
            ps.CopyPrivilegesFromParent = (bool)CopyPrivilegesFromParent;
            ps.Force = (bool)Force;
            TaskResults rs = ras.NewFolder(ps);

            CheckImaError(rs.ErrorItems);
            // Written unconditionally, unlike the other folder cmdlets, because this one has no
            // PassThru switch.
            WriteObject(GetFolderCmdletBase.GetFolderByName(rs.PassthruItems, ras, this));
        }
    }
}
