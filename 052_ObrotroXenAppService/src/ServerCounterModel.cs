/*
 * Reads the four compression byte totals of each named server through GetSmcServerCounters and
 * collects them as XAServerCounter items, recording errors in Handler.
 */
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    internal class ServerCounterModel : TraceModel<XAServerCounter>
    {
        public ServerCounterModel(string msg)
            : base(msg)
        {
        }

        public GetServerCounterResults GetServerCounterResults
        {
            get
            {
                return new GetServerCounterResults()
                {
                    Counters = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        /// <summary>
        /// A server whose host ID resolves to zero is skipped and the loop goes on. A failed
        /// counter read instead stops the loop, so later servers are not queried, while counters
        /// already gathered remain.
        /// </summary>
        internal void GetServerCounterByServer(string[] servers)
        {
            foreach (string server in servers)
            {
                uint hostId = ServerConverter.ResolveHostId(server, Handler);
                if (hostId == 0)
                {
                    continue;
                }
 
                SmcServerCountersRequest req = new SmcServerCountersRequest();
                SmcServerCountersResponse res = new SmcServerCountersResponse();
                if (!Handler.CheckImaError(
                    ImaInterop.MFSrv.GetSmcServerCounters(new HostId(hostId), req, out res),
                    LocalizedStrings.ErrorReadingCountersForServer(server), 
                    "GetSmcServerCounters", server))
                {
                    break;
                }
                Add(ToXAServerCounter(server, res));
            }
        }

        /// <summary>
        /// Only the four byte totals and the server name are copied.
        /// </summary>
        private static XAServerCounter ToXAServerCounter(string server, SmcServerCountersResponse smc)
        {
            return new XAServerCounter()
            {
                ServerName = server,
                BytesSentPreCompression = (long)smc.TotalBytesSentPreCompression,
                BytesSentPostCompression = (long)smc.TotalBytesSentPostCompression,
                BytesReceivedPreExpansion = (long)smc.TotalBytesReceivedPreExpansion,
                BytesReceivedPostExpansion = (long)smc.TotalBytesReceivedPostExpansion,
            };
        }
    }
}
