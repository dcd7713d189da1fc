/*
 * Deregistration message with nothing beyond the ServiceName inherited from Message.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class DeregistrationMessage : Message
    {
    }
}
