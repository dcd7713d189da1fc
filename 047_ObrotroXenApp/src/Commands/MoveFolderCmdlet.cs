/*
 * Implements Move-XAFolder. Folders given by path or by pipeline objects are selected through the
 * base's EnumShouldProcessFolders, then moved to ToFolderPath in one service call. Errors from the
 * call go through CheckImaError. With PassThru, the moved folders are looked up again by the paths
 * the service returned and written out.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsCommon.Move, "XAFolder", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(string))]
    public class MoveFolderCmdlet : GetFolderCmdletBase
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

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 1)]
        public string ToFolderPath { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        protected override void ProcessRecordInternal()
        {
            var ras = GetService<IFolderTasks>();

            MoveFolderParams ps = new MoveFolderParams();
            // Materialised with ToArray, so the whole selection is collected before the single
            // MoveFolder call and its length can be tested.
            ps.Items = EnumShouldProcessFolders().Select(f=>f.FolderPath).ToArray();
            // With nothing selected, return before setting the target, so an empty move request is
            // never sent.
            if (ps.Items.Length == 0)
            {
                return;
            }
            ps.ToFolderPath = ToFolderPath;
            ps.Force = (bool)Force;
            TaskResults rs = ras.MoveFolder(ps);
            
            // Errors are handled first, so PassThru output is written only after CheckImaError
            // returns.
            CheckImaError(rs.ErrorItems);
            if (PassThru)
            {
                // Only the paths the service reported in PassthruItems are resolved back into
                // folder objects, not the whole input.
                WriteObject(GetFolderCmdletBase.GetFolderByName(rs.PassthruItems, ras, this));
            }
        }

    }
}
