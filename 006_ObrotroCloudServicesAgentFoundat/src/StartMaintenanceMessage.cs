/*
 * Both types carry a Completed flag; only the message inherits ServiceName from Message.
 */
using System;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class StartMaintenanceMessage : Message
    {
        public Boolean Completed { get; set; }
    }

    public class StartMaintenanceResultModel
    {
        public Boolean Completed { get; set; }
    }
}
