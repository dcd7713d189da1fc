using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.Cryptography;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth 
{
    /// <summary>
    /// Extension methods to assist with the use of the CCAuth handle.
    /// </summary>
    public static class CCAuthHandleExtensions
    {
        /// <summary>
        /// Create the HTTP authorization header for putting into the Authorization header of the HTTP request
        /// to be sent to services that require authentication/authorization using CCAuth.
        /// </summary>
        /// <remarks>
        /// Additional service-specific customization may be necessary to determine which encoding of the
        /// header should be used when passing it through intermediate proxies.
        /// </remarks>
        /// <param name="handle">The CCAuth handle instance this method is being invoked on.</param>
        /// <param name="bearerToken">The service token serialized value.</param>
        /// <param name="serviceKey">The service token signing key serialized value.</param>
        /// <returns>The value for the Authorization header.</returns>
        public static string CreateAuthorizationHeader(this CCAuthHandle handle, string bearerToken, string serviceKey)
        {
            // Two handles give the same header for the same inputs. This overload takes no quoting
            // flag, so the handle's method alone decides whether the value is quoted. Use the
            // overload with the quoted parameter when a proxy needs a particular form.
            return handle.CreateAuthorizationHeader(bearerToken, serviceKey);
        }

        /// <summary>
        /// Create the HTTP authorization header for putting into the Authorization header of the HTTP request
        /// to be sent to services that require authentication/authorization using CCAuth.
        /// </summary>
        /// <remarks>
        /// Additional service-specific customization may be necessary to determine which encoding of the
        /// header should be used when passing it through intermediate proxies.
        /// </remarks>
        /// <param name="handle">The CCAuth handle instance this method is being invoked on.</param>
        /// <param name="bearerToken">The service token serialized value.</param>
        /// <param name="serviceKey">The service token signing key serialized value.</param>
        /// <param name="quoted">Whether the header value should be quoted.</param>
        /// <returns>The value for the Authorization header.</returns>
        public static string CreateAuthorizationHeader(this CCAuthHandle handle, string bearerToken, string serviceKey, bool quoted)
        {
            // The quoted flag is passed through unchanged, so whether the header is quoted depends
            // only on the caller's choice and not on the handle. A receiver parsing the header
            // must accept the form chosen here.
            return handle.CreateAuthorizationHeader(bearerToken, serviceKey, quoted);
        }

        /// <summary>
        /// Parses the Authorization header to extract the service token and the service token signing key.
        /// </summary>
        /// <param name="handle">The CCAuth handle instance this method is being invoked on.</param>
        /// <param name="header">The complete header value for the Authorization header of a request to a CCAuth-protected service.</param>
        /// <param name="bearerToken">Out parameter for the service token parsed from the Authorization header value.</param>
        /// <param name="serviceKey">Out parameter for the signing key parsed from the Authorization header value.</param>
        public static void ParseAuthorizationHeader(this CCAuthHandle handle, string header, out string bearerToken, out string serviceKey)
        {
            // Both out values are assigned only by the handle's parser. This wrapper adds no
            // validation, so empty or malformed headers are handled exactly as the handle's method
            // handles them, including any exception it throws.
            handle.ParseAuthorizationHeader(header, out bearerToken, out serviceKey);
        }

        /// <summary>
        /// Decodes the serialized service key.
        /// </summary>
        /// <param name="handle">The CCAuth handle instance this method is being invoked on.</param>
        /// <param name="serviceKey">The encoded service key serialized value.</param>
        /// <returns>The decoded service key.</returns>
        public static ServiceKey DecodeServiceKey(this CCAuthHandle handle, string serviceKey)
        {
            // The string is forwarded as given, so null, empty or badly encoded keys behave
            // exactly as they do in the handle's decoder.
            return handle.DecodeServiceKey(serviceKey);
        }

        /// <summary>
        /// Computes the effective policy for the given customer and service
        /// from the given access control policy template.
        /// </summary>
        /// <param name="handle">The CCAuth handle instance this method is being invoked on.</param>
        /// <param name="template">The access control policy template that should be instantiated.</param>
        /// <param name="customerId">The Obrotro Cloud customer ID that should be used in calling the service.</param>
        /// <param name="serviceProfile">The service profile that should identify the service for the policy.</param>
        /// <returns>An <see cref="AccessPolicy"/> describing the access policy that should govern calls to the service.</returns>
        public static AccessPolicy GetRequiredPolicy(this CCAuthHandle handle, AccessPolicy template, string customerId, string serviceProfile)
        {
            // The third argument of the handle's method is always passed as null here, because this
            // overload takes only the template, customer ID and service profile. Callers that need
            // to supply that argument must call CCAuthHandle.GetRequiredPolicy directly. The result
            // depends only on the arguments given here.
            return handle.GetRequiredPolicy(template, customerId,null, serviceProfile);
        }

    }
}


namespace Obrotro.CloudServices.Security.CCAuth.Security
{
    /// <summary>
    /// Specifies the requested version of the RBAC policy model that should be enforced.
    /// </summary>
    public enum RbacVersion
    {
        /// <summary>
        /// The default version.
        /// </summary>
        Default,

        /// <summary>
        /// The original RBAC model.
        /// </summary>
        RbacV1,

        /// <summary>
        /// The RBAC v2 policy model.
        /// </summary>
        RbacV2,

        /// <summary>
        /// Automatic selection of the RBAC model.
        /// </summary>
        RbacAuto,

        /// <summary>
        /// The alias for the current RBAC model,
        /// in this case <see cref="RbacVersion.RbacV1"/>.
        /// </summary>
        Current = RbacV1,

        /// <summary>
        /// The alias for the latest RBAC model,
        /// in this case <see cref="RbacVersion.RbacAuto"/>.
        /// </summary>
        Latest = RbacAuto

    }
}
