/*
 * Reports the result of a bundle operation on an edge server as an exit code and a message.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class EdgeServerBundleOperationModel
    {
        public int ExitCode { get; set; }

        /// <summary>
        /// Message may be null or up to 8192 characters long. Sample pairs exit code 0 with "OK".
        /// </summary>
        [Sanitize]
        [StringLength(8192)]
        public string Message { get; set; }

        internal static EdgeServerBundleOperationModel Sample
        {
            get
            {
                return new EdgeServerBundleOperationModel
                {
                    ExitCode = 0,
                    Message = "OK"
                };
            }
        }
    }
}
