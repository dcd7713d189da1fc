/*
 * Base for typed messages; each subclass inherits the ServiceName property.
 */
namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    public class Message
    {
        public string ServiceName { get; set; }
    }
}
