/*
 * Describes one agent process by id, name, process name and service name, and turns itself into
 * create or update request models. Both conversion methods copy the three name fields and set no
 * Id on the result.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class AgentProcessModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string ProcessName { get; set; }

        public string ServiceName { get; set; }

        internal static AgentProcessModel Sample
        {
            get
            {
                return new AgentProcessModel
                {
                    Id = "25892e17-80f6-415f-9c65-7395632f0223",
                    Name = "Obrotro_Csg_AgentFoundation",
                    ProcessName = "Obrotro.CloudServices.AgentFoundation",
                    ServiceName = "Obrotro_Csg_AgentFoundation"
                };
            }
        }

        /// <summary>
        /// Copies the values as they are without checking them, so a model with an empty Name still
        /// converts even though CreateAgentProcessModel marks Name as required.
        /// </summary>
        public CreateAgentProcessModel ToCreateAgentProcessModel()
        {
            return new CreateAgentProcessModel
            {
                Name = Name,
                ProcessName = ProcessName,
                ServiceName = ServiceName
            };
        }

        public UpdateAgentProcessModel ToUpdateAgentProcessModel()
        {
            return new UpdateAgentProcessModel
            {
                Name = Name,
                ProcessName = ProcessName,
                ServiceName = ServiceName
            };
        }
    }
}
