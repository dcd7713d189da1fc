/*
 * Message subclass adding a Boolean Ping flag to the inherited ServiceName.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class PingMessage : Message
    {
        public Boolean Ping { get; set; }
    }
}
