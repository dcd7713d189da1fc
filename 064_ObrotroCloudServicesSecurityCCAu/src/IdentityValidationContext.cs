using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Represents a validation context for validating sender identities and performing
    /// access control.
    /// </summary>
    public sealed class IdentityValidationContext
    {
        /// <summary>
        /// [DEPRECATED]
        /// Changes the behavior of administrator validation. Setting this property is not required
        /// when validating Obrotro Cloud auth headers.
        /// </summary>
        [Obsolete("No longer required when validating Obrotro Cloud auth headers.")]
        public AuthorizationMode AuthorizationMode { get; set; }

        /// <summary>
        /// The unique customer ID of the organization (when using Obrotro Cloud or CC Portal
        /// services) or site (when using CVAD with XD Credentials). If specified validation
        /// will fail if the subject of the request is not associated with
        /// a matching customer ID.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// [DEPRECATED]
        /// See <see cref="AllowCustomAdministrators" />.
        /// </summary>
        [Obsolete("RejectCustomAdministrators has been deprecated. Use AllowCustomAdministrators instead.", true)]
        public bool RejectCustomAdministrators
        {
            // The getter treats an unset AllowCustomAdministrators as false, so this reads true
            // until a value is assigned.
            get { return !AllowCustomAdministrators.GetValueOrDefault(); }
            // Writing this property always replaces the nullable value with a concrete true or
            // false, so the "unset" state cannot be restored through it.
            set { AllowCustomAdministrators = !value; }
        }

        /// <summary>
        /// Specifies if validation should accept custom administrators.
        /// This also requires calling <see cref="CCAuthOptions.AllowCustomAdministrators"/> with true value.
        /// </summary>
        public bool? AllowCustomAdministrators { get; set; }
        
        /// <summary>
        /// Controls what type of users can be validated, that is,
        /// whether to accept only admins, users, or any.
        /// </summary>
        public UserMode UserMode { get; set; }
        
        /// <summary>
        /// Specifies if user claims should be returned during validation.
        /// </summary>
        public bool FetchUserClaims { get; set; }
        
        /// <summary>
        /// Specifies if directory claims should be returned during validation.
        /// </summary>
        public bool FetchDirectoryClaims { get; set; }
        
        /// <summary>
        /// Specifies if user groups should be returned during validation.
        /// </summary>
        public bool FetchUserGroups { get; set; }
        
        /// <summary>
        /// Specifies if admin claims should be returned during validation.
        /// </summary>
        public bool FetchAdminClaims { get; set; }
        
        /// <summary>
        /// If set to true, validation will not retrieve or check the service profile of the
        /// identity. This applies to service Bearer only inter-service communication.
        /// </summary>
        public bool SkipServiceProfileValidation { get; set; }

        /// <summary>
        /// Used to specify the service name for multi-tenant services.
        /// Values must contain only: A-Z, a-z, 0-9 with length between 3-256.
        /// </summary>
        public string CallerServiceName { get; set; }

        /// <summary>
        /// Used to specify unique instance id.
        /// Values must container only a-z, A-Z, 0-9, -,_, . with length between 3-2800.
        /// </summary>
        public string CallerServiceInstanceId { get; set; }
    }
}
