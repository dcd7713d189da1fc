/*
 * Builds ErrorModel objects for three common failures, each pairing a message from Resources as
 * Detail with the matching CommonErrorTypes link as Type. Every call returns a new object, so
 * callers may change it without affecting other results.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.ApiModels.Properties;

namespace Obrotro.CloudServices.ApiModels.Errors
{
    public static class CommonErrors
    {
        public static ErrorModel InvalidString(IList<IDictionary<string, string>> parameters)
        {
            return new ErrorModel
            {
                Detail = Resources.InvalidString,
                Type = CommonErrorTypes.InvalidString,
                Parameters = parameters
            };
        }

        public static ErrorModel Missing(IList<IDictionary<string, string>> parameters)
        {
            return new ErrorModel
            {
                Detail = Resources.Missing,
                Type = CommonErrorTypes.Missing,
                Parameters = parameters
            };
        }

        /// <summary>
        /// Parameters is never set here, so it stays null, and because that member has
        /// EmitDefaultValue false it is left out of serialized output.
        /// </summary>
        public static ErrorModel ServiceUnavailable()
        {
            return new ErrorModel
            {
                Detail = Resources.ServiceUnavailable,
                Type = CommonErrorTypes.ServiceUnavailable
            };
        }
    }
}
