/*
 * Wraps a sequence of customer settings for list responses.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.CustomerSettings
{
    public sealed class CustomerSettingsModel
    {
        public IEnumerable<CustomerSettingModel> Items { get; set; }
        /// <summary>
        /// Unlike the other samples this one is public. Each read returns a new wrapper holding a
        /// one-element array built from `CustomerSettingModel.Sample`.
        /// </summary>
        public static CustomerSettingsModel Sample
        {
            get
            {
                var result = new CustomerSettingsModel
                {
                    Items = new[] { CustomerSettingModel.Sample }
                };

                return result;
            }
        }
    }
}
