/*
 * Stop maintenance message and result model, both without fields of their own.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class StopMaintenanceMessage : Message
    {
        
    }

    public class StopMaintenanceResultModel
    {
    }
}
