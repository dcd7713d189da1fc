/*
 * Implements Remove-XAFolder. The base selects the folders, and all their paths go to the folder
 * service in one RemoveFolder call. Errors are then checked. With PassThru, the original folder
 * objects whose paths the service reported back are written out.
 */
namespace Obrotro.XenApp.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsCommon.Remove, "XAFolder", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(string))]
    public class RemoveFolderCmdlet : GetFolderCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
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
        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        public XAFolder[] InputObject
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
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            var ras = GetService<Service.IFolderTasks>();

            FolderItemParams ps = new FolderItemParams();
            // Kept as XAFolder objects, not just paths, because PassThru writes these same objects
            // after removal instead of looking them up again.
            XAFolder[] folders = EnumShouldProcessFolders().ToArray();
            // With an empty selection, return before building the request, so RemoveFolder is
            // never called with no items.
            if (folders.Length == 0)
            {
                return;
            }
            ps.Items = folders.Select(folder => folder.FolderPath).ToArray();
            TaskResults rs = ras.RemoveFolder(ps);

            CheckImaError(rs.ErrorItems);
            if (PassThru)
            {
                foreach (XAFolder folder in folders)
                {
                    // Matches by path against PassthruItems. For example, removing A and B with
                    // only A reported writes just folder A. Output follows the input order, not
                    // the service's.
                    if (rs.PassthruItems.Contains(folder.FolderPath))
                    {
                        WriteObject(folder);
                    }
                }
            }
        }

    }
}
