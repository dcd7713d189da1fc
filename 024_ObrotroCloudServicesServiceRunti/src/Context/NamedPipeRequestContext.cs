using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Globalization;
using System;

namespace Obrotro.CloudServices.ServiceRuntime.Context
{
    /// <summary>
    /// The context for transferring over named pipes.
    /// </summary>
    public class NamedPipeRequestContext : INamedPipeRequestContext
    {
        /// <summary>
        /// Tries to create the context valid from the incoming request.
        /// </summary>
        /// <returns>An instance of NamedPipeRequestContext or null.</returns>
        public static NamedPipeRequestContext CreateFromRequest()
        {
            // Outside a WCF operation there are no incoming headers to read, so null is returned.
            if (OperationContext.Current != null)
            {
                // The header name and namespace must match what the sending side uses, or the
                // context is never found.
                int index = OperationContext.Current.IncomingMessageHeaders.FindHeader("RequestContext", "http://tempuri.org");
                if (index != -1)
                {
                    // The header is deserialized into this class, so renaming or removing
                    // properties changes what is read from the pipe.
                    return OperationContext.Current.IncomingMessageHeaders.GetHeader<NamedPipeRequestContext>(index);
                }
            }

            // Callers must handle null both when there is no operation context and when the header
            // is absent.
            return null;
        }

        /// <summary>
        /// Gets or sets the customer name.
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the user principal.
        /// </summary>
        public string UserPrincipal { get; set; }

        /// <summary>
        /// Gets or sets the customer ids.
        /// </summary>
        public IEnumerable<string> CustomerIds { get; set; }

        /// <summary>
        /// Gets or sets the transaction id.
        /// </summary>
        public Guid TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the service profile.
        /// </summary>
        public string ServiceProfile { get; set; }

        /// <summary>
        /// Gets or sets the method used on the incoming request.
        /// </summary>
        public string RequestMethod { get; set; }

        /// <summary>
        /// Gets or sets the absolute uri of the incoming request.
        /// </summary>
        public string AbsoluteUri { get; set; }

        /// <summary>
        /// Gets or sets the referer header present on the incoming request.
        /// </summary>
        public string RefererHeader { get; set; }


        /// <summary>
        /// Gets or sets the user agent that made the request.
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// Gets or sets the service name of the caller, if any.
        /// </summary>
        public string CallerServiceName { get; set; }

        /// <summary>
        /// Gets or sets the service instance id of the caller, if any.
        /// </summary>
        public string CallerServiceInstanceId { get; set; }

        /// <summary>
        /// Gets or sets the ip address of the caller.
        /// </summary>
        public string CallerIp { get; set; }

        /// <summary>
        /// Gets or sets the user id found in the jwt of the caller, if any.
        /// </summary>
        public string TokenUserId { get; set; }

        /// <summary>
        /// Gets or sets the user principal found in the jwt of the caller, if any.
        /// </summary>
        public string TokenUserPrincipal { get; set; }

        /// <summary>
        /// Gets or sets the core uri.
        /// </summary>
        public string CoreUriAsRoot { get; set; }

        /// <summary>
        /// Gets or sets the culture of the caller.
        /// </summary>
        public CultureInfo CallerCulture { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether geo code should be applied for the request
        /// </summary>
        public bool GeoIsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the Geo to handle the request
        /// </summary>
        public string LocalGeo { get; set; }

        /// <summary>
        /// Gets or sets the Global Geo
        /// </summary>
        public string GlobalGeo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if request received in a Geo shoud be routed to the global Geo
        /// </summary>
        public bool IsGlobalRequest { get; set; }

        /// <summary>
        /// Supported geo names carried with the request context.
        /// </summary>
        public string[] SupportedGeos { get; set; }

        /// <summary>
        /// Geo service uri templates carried with the request as a single string.
        /// </summary>
        public string GeoServiceUriTemplates { get; set; }
    }
}
