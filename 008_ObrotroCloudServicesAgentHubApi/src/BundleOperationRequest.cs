/*
 * Carries the product code, bundle upgrade code and bundle version of a bundle to act on, each
 * annotated with sanitize and length attributes.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class BundleOperationRequest
    {
        [Sanitize]
        [StringLength(8192)]
        public string ProductCode { get; set; }
        
        [Sanitize]
        [StringLength(8192)]
        public string BundleUpgradeCode { get; set; }

        [Sanitize]
        [LongString]
        public string BundleVersion { get; set; }

        internal static BundleOperationRequest Sample
        {
            get
            {
                return new BundleOperationRequest
                {
                    ProductCode = string.Format("{{{0}}}", Guid.NewGuid()),
                    BundleUpgradeCode = string.Format("{{{0}}}", Guid.NewGuid()),
                    BundleVersion = "0.00.01"
                };
            }
        }
    }
}
