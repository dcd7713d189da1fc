/*
 * Registration message with no fields beyond ServiceName inherited from Message.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class RegistrationMessage : Message
    {
    }
}
