/*
 * Carries the fields needed to create an agent process: Name and ProcessName must be non-blank,
 * while ServiceName is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class CreateAgentProcessModel
    {
        /// <summary>
        /// AllowEmptyStrings = false is the default. With it, null, "" and whitespace-only strings
        /// such as "  " all fail.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string Name { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string ProcessName { get; set; }

        public string ServiceName { get; set; }

        internal static CreateAgentProcessModel Sample
        {
            get
            {
                return new CreateAgentProcessModel
                {
                    Name = "Obrotro_Csg_AgentFoundation",
                    ProcessName = "Obrotro.CloudServices.AgentFoundation",
                    ServiceName = "Obrotro_Csg_AgentFoundation"
                };
            }
        }
    }
}
