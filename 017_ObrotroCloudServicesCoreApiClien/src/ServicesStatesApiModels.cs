using System;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// Service state after all entitlement events have been processed.
    /// </summary>
    public class ServiceStateResultModel
    {
        /// <summary>
        /// Gets or sets the name of the service.
        /// </summary>
        /// <value>
        /// The name of the service.
        /// </value>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the state of the service.
        /// </summary>
        /// <value>
        /// The state of the service.
        /// </value>
        public ServiceState State { get; set; }

        /// <summary>
        /// Gets or sets the type of the service.
        /// This is used to describe the license type (license vs commit)
        /// </summary>
        /// <value>
        /// The type of the service.
        /// </value>
        public EntitlementType Type { get; set; }

        /// <summary>
        /// Gets or sets the quantity of licenses.
        /// </summary>
        /// <value>
        /// The quantity of licenses.
        /// </value>
        public int Quantity { get; set; }

        /// <summary>
        /// Gets or sets the days to expiration.
        /// As soon as the customer received licenses for the service this will be set to non null value
        /// </summary>
        /// <value>
        /// The days to expiration.
        /// </value>
        public int? DaysToExpiration { get; set; }

        /// <summary>
        /// Gets or sets the disable notifications.
        /// <b>True</b> if service notifications are disabled by Digital Marketing, thus most of the provisioning related emails will be blocked.<br />
        /// </summary>
        /// <value>
        /// The value of the flag.
        /// </value>
        public bool NotificationsDisabled { get; set; }

        /// <summary>
        /// Gets or sets the commitment date.
        /// </summary>
        /// <value>
        /// The commitment date.
        /// </value>
        public DateTime? FutureEntitlementStartDate { get; set; }
    }

    /// <summary>
    /// Wrapper for a list of service states; Items holds one entry per service, each the state
    /// after all entitlement events were processed.
    /// </summary>
    public class ServiceStatesResultModel
    {
        public ServiceStateResultModel[] Items { get; set; }
    }

    /// <summary>
    /// Vanity URL lookup result; Status is kept as a plain string, so its values are not checked on
    /// this side.
    /// </summary>
    public class GetVanityUrlModel
    {
        public string Status { get; set; }
        public GetVanityUrlMetadataModel Meta { get; set; }
    }

    /// <summary>
    /// Metadata returned with a vanity URL lookup.
    /// </summary>
    public class GetVanityUrlMetadataModel
    {
        public string CustomerIdPart { get; set; }
    }

}
