/*
 * Request and reply records for reading the farm; the reply holds one XAFarm, not an array.
 */
using Obrotro.XenApp.Commands;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Service
{
    [DataContract]
    public class GetFarmResults : TaskResults
    {

        /** XAFarm */

        [DataMember]
        public XAFarm Farm { get; set; }

    }

    [DataContract]
    public class GetFarmParams : TaskParams
    {
        /// <summary>
        /// False when the caller leaves it unset.
        /// </summary>
        [DataMember]
        public bool LocalhostOnly { get; set; }
    }
}
