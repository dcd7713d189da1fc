using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    /// <summary>
    /// ServiceUIUpdateModel
    /// </summary>
    public class ServiceUIUpdateModel
    {
        /// <summary>
        /// Gets or sets the title update dictionary.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public IDictionary<string, string> Title { get; set; }

        /// <summary>
        /// Gets or sets the description update dictionary.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public IDictionary<string, string> Description { get; set; }

        /// <summary>
        /// Gets or sets the console URI.
        /// </summary>
        /// <value>
        /// The console URI.
        /// </value>
        public string ConsoleUri { get; set; }

        /// <summary>
        /// Gets or sets the availability.
        /// </summary>
        /// <value>
        /// The availability.
        /// </value>
        public ServiceAvailability Availability { get; set; }

        /// <summary>
        /// Gets or sets the marketing URI.
        /// </summary>
        /// <value>
        /// The marketing URI.
        /// </value>
        public string MarketingUri { get; set; }

        /// <summary>
        /// Gets or sets the default trial sku.
        /// </summary>
        /// <value>
        /// The default trial sku.
        /// This takes the value of first TrialPackage SKU if no DefaultTrialSku is specified.
        /// </value>
        public string DefaultTrialSku { get; set; }
    }
}
