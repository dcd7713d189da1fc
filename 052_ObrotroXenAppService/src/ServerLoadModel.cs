/*
 * Reads server load levels through the IMA load management calls and collects them as items paired
 * with a server name, with errors left on the shared handler. The local query labels its result
 * with this machine's name; the other path either asks for every server at once or queries each
 * named server in turn.
 */
using System;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service {
    internal class ServerLoadModel : TraceModel<XAServerLoad> {
        public GetServerLoadResults GetServerLoadResults {
            get { return new GetServerLoadResults { ServerLoads = Items, ErrorItems = Handler.Errors }; }
        }

        public ServerLoadModel(string msg) : base(msg) {
        }

        internal void GetLocalServerLoad() {
            string servername = Environment.MachineName;
            uint load;
            if (!Handler.CheckImaError(ImaInterop.Lms.GetLocalServerLoadLevel(out load),
                LocalizedStrings.ErrorGettingServerLoad(servername),
                "GetLocalServerLoadLevel", servername)) {
                return;
            }

            Add(new XAServerLoad { Load = load, ServerName = servername });
        }

        internal void GetServerLoads(string[] servers) {
            // A null list means the whole farm, reported under the label farm if the query fails;
            // an empty array queries nothing.
            if (servers == null) {
                ServerLoadInfo[] loads;
                if (!Handler.CheckImaError(ImaInterop.Lms.QueryAllServerLoads(out loads),
                    LocalizedStrings.ErrorGettingServerLoad("farm"),
                    "QueryAllServerLoads", "farm")) {
                    return;
                }

                AddRange(loads.Select(l => new XAServerLoad {
                    Load = l.ServerLoad,
                    ServerName = l.ServerName
                }));
            } else {
                foreach (var server in servers) {
                    string servername = null;
                    // The query takes a server name, so id-form entries are converted to names and
                    // skipped if that fails; other entries are passed through unchanged, leaving
                    // their validation to the query.
                    if (CommandsService.IsId(server)) {
                        servername = ServerConverter.GetServerName(server, this.Handler);
                        if (servername == null)
                            continue;
                    } else {
                        servername = server;
                    }

                    uint load;
                    if (this.Handler.CheckImaError(ImaInterop.Lms.QueryServerLoad(servername, out load),
                            LocalizedStrings.ErrorGettingServerLoad(servername),
                            "QueryServerLoad", servername)) {

                        Add(new XAServerLoad { Load = load, ServerName = servername });
                    }
                }
            }
        }
    }
}
