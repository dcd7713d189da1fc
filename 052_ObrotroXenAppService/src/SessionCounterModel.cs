/*
 * Reads per-session traffic and latency counters and sets a session's bandwidth limit, addressing
 * each session by server name and session ID. Server names are first resolved to host IDs, and a
 * zero host ID ends the call silently here. The by-object methods loop over XASession items and
 * call the by-server methods, so an error on one session does not stop the others.
 */
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    internal class SessionCounterModel : TraceModel<XASessionCounter>
    {
        public SessionCounterModel(string msg)
            : base(msg)
        {
        }

        public GetSessionCounterResults GetSessionCounterResults
        {
            get
            {
                return new GetSessionCounterResults()
                {
                    Counters = Items,
                    ErrorItems = Handler.Errors
                };
            }
        }

        /// <summary>
        /// Adds at most one counter item; when the read fails, only an error is recorded.
        /// </summary>
        internal void GetSessionCounterByServer(string server, int sessionId)
        {
            uint hostId = ServerConverter.ResolveHostId(server, Handler);
            if (hostId == 0)
            {
                return;
            }

 
            // In an unchecked context a negative sessionId wraps when cast, for example -1 becomes
            // 4294967295.
            SmcSessionCountersRequest req = new SmcSessionCountersRequest()
            {
                SessionId = (uint)sessionId,
            };
            SmcSessionCountersResponse res;
            if (!Handler.CheckImaError(
                ImaInterop.MFSrv.GetSmcSessionCounters(new HostId(hostId), req, out res),
                LocalizedStrings.ErrorReadingCountersForSession(sessionId, server),
                "GetSmcSessionCounters", sessionId))
            {
                return;
            }
            Add(ToXASessionCounter(server, sessionId, res));
        }

        internal void GetSessionCounterByObject(XASession[] sessions)
        {
            foreach (XASession session in sessions)
            {
                // SessionId is nullable, and .Value throws InvalidOperationException for a session
                // without an ID, which ends the loop.
                GetSessionCounterByServer(session.ServerName, session.SessionId.Value);
            }
        }

        /// <summary>
        /// The result of CheckImaError is not used, and nothing is added to Items, so a successful
        /// set leaves no record; a failure leaves only an error.
        /// </summary>
        internal void SetSessionCounterByServer(string server, int sessionId, long counter)
        {
            uint hostId = ServerConverter.ResolveHostId(server, Handler);
            if (hostId == 0)
            {
                return;
            }

            SmcSessionBandwidthRequest req = new SmcSessionBandwidthRequest()
            {
                SessionId = (uint)sessionId,
                Bandwidth = (ulong)counter
            };
            Handler.CheckImaError(
                ImaInterop.MFSrv.SetSmcBandwidthLimits(new HostId(hostId), req),
                LocalizedStrings.ErrorSettingCountersForSession(sessionId, server),
                "SetSmcBandwidthLimits", sessionId);
        }

        /// <summary>
        /// The same counter value is applied to every session.
        /// </summary>
        internal void SetSessionCounterByObject(XASession[] sessions, long counter)
        {
            foreach (XASession session in sessions)
            {
                SetSessionCounterByServer(session.ServerName, session.SessionId.Value, counter);
            }
        }

        /// <summary>
        /// Copies the byte totals, latency figures, input and output speeds and the bandwidth cap,
        /// each cast to long.
        /// </summary>
        private static XASessionCounter ToXASessionCounter(string server, int sessionId, SmcSessionCountersResponse smc)
        {
            return new XASessionCounter()
            {
                ServerName = server,
                SessionId = sessionId,
                BytesSentPreCompression = (long)smc.TotalBytesSentPreCompression,
                BytesSentPostCompression = (long)smc.TotalBytesSentPostCompression,
                BytesReceivedPreExpansion = (long)smc.TotalBytesReceivedPreExpansion,
                BytesReceivedPostExpansion = (long)smc.TotalBytesReceivedPostExpansion,
                LastLatency = (long)smc.LastLatency,
                AverageLatency = (long)smc.AverageLatency,
                LatencyDeviation = (long)smc.LatencyDeviation,
                OutputSpeed = (long)smc.OutputSpeedInBytesPerSec,
                InputSpeed = (long)smc.InputSpeedInBytesPerSec,
                BandwidthCap = (long)smc.SessionBandwidthCapKBitsPerSecond,
            };
        }
    }
}
