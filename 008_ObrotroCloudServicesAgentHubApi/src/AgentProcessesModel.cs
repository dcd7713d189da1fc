/*
 * Wraps a sequence of agent process models as the Items of a list result, and Sample builds two
 * example entries.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class AgentProcessesModel
    {
        /// <summary>
        /// Typed as IEnumerable, so an array, a list or a deferred query can be assigned. A
        /// deferred query runs again each time the items are enumerated, and nothing here rejects
        /// null.
        /// </summary>
        public IEnumerable<AgentProcessModel> Items { get; set; }

        internal static AgentProcessesModel Sample
        {
            get
            {
                return new AgentProcessesModel 
                {
                    Items = new AgentProcessModel[]
                    { 
                        new AgentProcessModel 
                        { 
                            Id = "25892e17-80f6-415f-9c65-7395632f0223", 
                            Name = "Obrotro_Csg_AgentFoundation", 
                            ProcessName = "Obrotro.CloudServices.AgentFoundation", 
                            ServiceName = "Obrotro_Csg_AgentFoundation" 
                        },
                        new AgentProcessModel 
                        { 
                            Id = "25892e17-80f6-415f-9c65-7395632f0223", 
                            Name = "Obrotro_Csg_Agent", 
                            ProcessName = "Obrotro.CloudServices.Agent", 
                            ServiceName = "ObrotroWorkspaceCloudADProvider" 
                        }
                    }
                };
            }
        }
    }
}
