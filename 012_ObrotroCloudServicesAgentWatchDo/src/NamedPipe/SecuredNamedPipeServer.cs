/*
 * Creates the listening end of a named pipe with a Windows access list. The list admits the
 * process owner and two fixed service identities and refuses network logons. Only the building of
 * the listen pipe is overridden, so message handling, connection count and logging stay with the
 * NamedPipeServer base class. On other platforms the base pipe is used unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;

namespace Obrotro.CloudServices.AgentWatchDog.NamedPipe
{
    public class SecuredNamedPipeServer : NamedPipeServer
    {
        /// <summary>
        /// The keys are labels only, and BuildListenPipe reads just the values. Each value must be
        /// a well-formed SID string, or SecurityIdentifier throws.
        /// </summary>
        private readonly Dictionary<string, string> _allowedSids = new Dictionary<string, string>
        {
            { "AccessSecurityServiceSid", "S-1-5-80-1921771195-2398212988-639498571-3451681358-3604638648" },
            { "StaMessagingPluginSid", "S-1-5-80-3063711225-2183122312-2847155748-3923367105-3608353448" },
        };

        public SecuredNamedPipeServer(
            string serverName,
            IEnumerable<IMessageHandler> messageHandlers,
            int maxConnections = 1,
            ILogger logger = null)
            : base(serverName, messageHandlers, maxConnections, logger)
        {
        }

        protected override NamedPipeServerStream BuildListenPipe()
        {
            // Pipe access lists exist on Windows only; elsewhere the pipe is built without one.
            if (!OperatingSystem.IsWindows())
            {
                return base.BuildListenPipe();
            }

            // PipeSecurity keeps its entries in canonical order, with deny before allow. The
            // NETWORK deny added last therefore still overrides the allows below for any caller
            // whose token carries that group.
            var pipeSecurity = new PipeSecurity();
            // Owner is the default owner SID of the current process token. It can be null, and
            // then no entry is added for it.
            var currentUserSid = WindowsIdentity.GetCurrent().Owner;
            if (currentUserSid != null)
            {
                // This line allows Current User access to allow the named pipe healthcheck to work
                pipeSecurity.AddAccessRule(new PipeAccessRule(currentUserSid,
                    PipeAccessRights.CreateNewInstance |
                    PipeAccessRights.ReadWrite |
                    PipeAccessRights.ReadAttributes |
                    PipeAccessRights.WriteAttributes |
                    PipeAccessRights.ReadExtendedAttributes |
                    PipeAccessRights.WriteExtendedAttributes |
                    PipeAccessRights.ReadPermissions,
                    AccessControlType.Allow));
            }

            // Add access control entry for each allowed SID
            _allowedSids.Values.ToList().ForEach(sid =>
                pipeSecurity.AddAccessRule(new PipeAccessRule(
                    new SecurityIdentifier(sid),
                    PipeAccessRights.ReadWrite,
                    AccessControlType.Allow)));

            // Block pipe access for the network service account, except for the ones included in _allowedSids.
            pipeSecurity.AddAccessRule(new PipeAccessRule(
                new SecurityIdentifier(WellKnownSidType.NetworkSid, null),
                PipeAccessRights.ReadWrite,
                AccessControlType.Deny));

            // Zero buffer sizes let the system pick defaults, and message mode keeps each write as
            // one message. The name gets a _ListenPipe suffix, so clients must connect to
            // ServerName plus that suffix.
            return NamedPipeServerStreamAcl.Create(
                ServerName + "_ListenPipe",
                PipeDirection.InOut,
                MaxConnections,
                PipeTransmissionMode.Message,
                PipeOptions.Asynchronous,
                0,
                0,
                pipeSecurity);
        }
    }
}
