/*
 * Carries a lease request: a required list of edge server ids, an optional preferred id in GUID
 * form and a duration in minutes.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerLeaseModel
    {
        [GuidDataType]
        public string PreferredId { get; set; }
        /// <summary>
        /// Required rejects only a null list. The entries are not checked for GUID form, because
        /// GuidDataType applies to PreferredId alone.
        /// </summary>
        [Required]
        public IEnumerable<string> IdList { get; set; }
        public int Minutes { get; set; }

        internal static EdgeServerLeaseModel Sample
        {
            get
            {
                // The sample's PreferredId is not one of the IdList entries, and the model does
                // not require it to be.
                return new EdgeServerLeaseModel
                {
                    PreferredId = "55892e17-80f6-415f-9c65-7395632f0225",
                    IdList = new List<string> 
                    {
                        "55892e17-80f6-415f-9c65-7395632f0223",
                        "55892e17-80f6-415f-9c65-7395632f0224"
                    },
                    Minutes = 120
                };
            }
        }
    }
}
