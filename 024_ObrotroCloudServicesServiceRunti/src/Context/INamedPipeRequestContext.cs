using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Obrotro.CloudServices.ServiceRuntime.Context
{
    /// <summary>
    /// Defines the named pipe request context. It is a superset of <see cref="IRequestContext"/>.
    /// </summary>
    public interface INamedPipeRequestContext
    {
        /// <summary>
        /// Gets or sets the customer identifier filter associated with the request.
        /// </summary>
        /// <value>
        /// The customer identifier filter associated with the request.
        /// </value>
        string Customer { get; set; }

        /// <summary>
        /// Gets or sets the user identifier associated with the request.
        /// </summary>
        /// <value>
        /// The user identifier associated with the request.
        /// </value>
        string UserId { get; set; }

        /// <summary>
        /// Gets or sets the user principal associated with the request.
        /// </summary>
        /// <value>
        /// The user principal associated with the request.
        /// </value>
        string UserPrincipal { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifiers associated with the customers in the request.
        /// </summary>
        /// <value>
        /// The transaction identifiers associated with the request.
        /// </value>
        IEnumerable<string> CustomerIds { get; set; }

        /// <summary>
        /// Gets or sets the transaction identifier assigned to the request.
        /// </summary>
        /// <value>
        /// The transaction identifier assigned to the request.
        /// </value>
        Guid TransactionId { get; set; }

        /// <summary>
        /// Gets or sets the service profile associated with the request.
        /// </summary>
        /// <value>
        /// The service profile associated with the request.
        /// </value>
        string ServiceProfile { get; set; }

        /// <summary>
        /// Gets or sets the HTTP request method of the request.
        /// </summary>
        /// <value>
        /// The HTTP request method of the request.
        /// </value>
        string RequestMethod { get; set; }

        /// <summary>
        /// Gets or sets absolute URI of the request.
        /// </summary>
        /// <value>
        /// The absolute URI exposed by the named pipe host. This is derived from {S}://{H}:{P}/{V}/{C}/{R}/{O}:{OPID}:o/a/p.
        /// </value>
        string AbsoluteUri { get; set; }

        /// <summary>
        /// Gets or sets the Referer HTTP header in the request.
        /// </summary>
        /// <value>
        /// The referer header.
        /// </value>
        string RefererHeader { get; set; }

        /// <summary>
        /// Gets or sets the user agent HTTP header in the request.
        /// </summary>
        /// <value>
        /// The user agent header.
        /// </value>
        string UserAgent { get; set; }

        /// <summary>
        /// Gets or sets the name of the service which is the caller.
        /// </summary>
        /// <value>
        /// The name of the service which is the caller.
        /// </value>
        string CallerServiceName { get; set; }

        /// <summary>
        /// Gets or sets the instance identifier of the service instance which is the caller.
        /// </summary>
        /// <value>
        /// The instance identifier of the service instance which is the caller.
        /// </value>
        string CallerServiceInstanceId { get; set; }

        /// <summary>
        /// Gets or sets the IP address of the caller of the service which is setting the value.
        /// </summary>
        /// <value>
        /// IP address of the caller.
        /// </value>
        string CallerIp { get; set; }

        /// <summary>
        /// Gets or sets the impersonator's user identifier associated with the request.
        /// </summary>
        /// <value>
        /// The impersonator's user identifier associated with the request, e.g., the impersonator's user object id in Azure AD.
        /// This indicates, within the same Obrotro Cloud customer, the principal user who has the identity of the user object indicated by UserId
        /// An empty or undefined value indicates that there was no impersonation.
        /// </value>
        string TokenUserId { get; set; }

        /// <summary>
        /// Gets or sets the impersonator's principal identifier associated with the request.
        /// </summary>
        /// <value>
        /// The impersonator's principal identifier associated with the request, e.g. with Obrotro Cloud it is the unique identifier and Azure AD domain name of the principal user. 
        /// This indicates, within the current Obrotro Cloud customer, the principal user id who has the identity of the user indicated by UserPrincipal.
        /// An empty or undefined value indicates that there was no impersonation.
        /// </value>
        string TokenUserPrincipal { get; set; }

        /// <summary>
        /// Gets or sets the Uri root of the core service.
        /// </summary>
        /// <value>
        /// The Uri root of the core service.
        /// </value>
        string CoreUriAsRoot { get; set; }

        /// <summary>
        /// Gets or sets the CultureInfo extracted from the request header (see http://tools.ietf.org/html/rfc2616#section-14.5)
        /// </summary>
        /// <value>
        /// The CultureInfo of the request as found in the AcceptLanguageHeader.
        /// </value>
        CultureInfo CallerCulture { get; set; }

        /// <summary>
        /// Indicates whether global region is enabled.
        /// </summary>
        bool GeoIsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the geo identifier of the receiving service instance.
        /// </summary>
        string LocalGeo { get; set; }

        /// <summary>
        /// Gets or sets the Global geo identifier associated with the geo context.
        /// </summary>
        /// <value>
        /// The Global geo identifier associated with the geo context.
        /// </value>
        string GlobalGeo { get; set; }
        /// <summary>
        /// Indicates whether it's a global call
        /// </summary>
        bool IsGlobalRequest { get; set; }

        /// <summary>
        /// Gets Supported geos
        /// </summary>
        string[] SupportedGeos { get; set; }

        /// <summary>
        /// Get service uris for geos
        /// </summary>
        string GeoServiceUriTemplates { get; set; }
    }
}
