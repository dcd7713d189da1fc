/*
 * Implements Move-XAServer. Servers chosen by name or object are passed one at a time through
 * ShouldProcess and grouped by their current folder. Each group is moved to ToFolderPath in its
 * own MoveServer call. Errors are checked after each call, and with PassThru the moved servers are
 * read again by name and written out.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsCommon.Move, "XAServer", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(XAServer))]
    public class MoveServerCmdlet : GetServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string[] ServerName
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
        public Obrotro.XenApp.Commands.XAServer[] InputObject
        {
            get
            {
                return InputParams.InputServer;
            }
            set
            {
                InputParams.InputServer = value;
            }
        }

        /// <summary>
        /// Not mandatory, unlike Move-XAFolder's target; when omitted, null is passed to the
        /// service as ToFolderPath.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position=1)]
        public string ToFolderPath { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }

        internal IEnumerable<XAServer> EnumShouldMoveServers()
        {
            // Forces the common-data-only query, since this cmdlet reads only ServerName and
            // FolderPath from each server.
            InputParams.CommonDataOnly = true;
            // This is a lazy iterator, so the ShouldProcess checks and verbose messages happen
            // only as the grouping loop pulls each server.
            foreach (XAServer server in EnumServers(this, ParameterSetName))
            {
                if (ShouldProcess(server.ServerName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingServerName(server.ServerName));
                    yield return server;
                }
            }
        }

        protected override void ProcessRecordInternal()
        {
            var ras = GetService<IFolderTasks>();
            // Groups servers by source folder, because each MoveFolderParams carries a single
            // FromFolderPath. For example, servers A and B in "East" and C in "West" give two
            // entries. That means two service calls, with Items {A, B} and {C}.
            Dictionary<string, List<XAServer>> namesInFolders = new Dictionary<string, List<XAServer>>();
            List<XAServer> servers;
            foreach (XAServer server in EnumShouldMoveServers())
            {
                // The first server seen in a folder creates that folder's list; later servers from
                // the same folder are appended to it.
                if (!(namesInFolders.TryGetValue(server.FolderPath, out servers)))
                {
                    servers = new List<XAServer>();
                    namesInFolders.Add(server.FolderPath, servers);
 
                }
                servers.Add(server);
            }

            foreach (string fromPath in namesInFolders.Keys)
            {
                MoveFolderParams ps = new MoveFolderParams();
                ps.ParameterSetName = ParameterSetName;
                ps.FromFolderPath = fromPath;
                ps.ToFolderPath = ToFolderPath;
                ps.Force = (bool)Force;
                ps.Items = namesInFolders[fromPath].Select(s => s.ServerName).ToArray();
                TaskResults rs = ras.MoveServer(ps);

                // Checked per folder group, so one group's errors are handled before the next
                // group's MoveServer call.
                CheckImaError(rs.ErrorItems);
                if (PassThru)
                {
                    var sas = GetService<Service.IServerTasks>();
                    // Uses the server service rather than the folder service to read the moved
                    // servers again by the names in PassthruItems, and writes them enumerated.
                    WriteObject(GetServerCmdletBase.GetServersByName(rs.PassthruItems, true, sas, this), true);
                }
            }
        }
    }
}
