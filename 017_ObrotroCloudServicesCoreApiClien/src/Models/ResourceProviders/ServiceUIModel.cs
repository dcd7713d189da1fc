namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// ServiceUIModel.
    /// </summary>
    public class ServiceUIModel
    {
        /// <summary>
        /// Gets or sets the title dictionary.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        [Required]
        public IDictionary<string, string> Title { get; set; }

        /// <summary>
        /// Gets or sets the description dictionary.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [Required]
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
        [Required]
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
