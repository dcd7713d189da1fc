using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.ApiModels.Errors
{
    /// <summary>
    /// Member names and Order fix the wire shape: type, detail, parameters. Renaming a property
    /// does not change the JSON.
    /// </summary>
    [DataContract]
    public sealed class ErrorModel
    {
        /// <summary>
        /// Gets or sets a link to the error type.
        /// </summary>
        [DataMember(Order = 1, IsRequired = true, Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets an end-user readable description of the error
        /// </summary>
        [DataMember(Order = 2, IsRequired = true, Name = "detail")]
        public string Detail { get; set; }

        /// <summary>
        /// Gets or sets parameters to the original request which caused the error.
        /// For example, if a request has an empty mandatory field, then Error.Parameters = { { “Field”, “fieldXYZ” } }
        /// </summary>
        [DataMember(Order = 3, Name = "parameters", EmitDefaultValue = false)]
        public IList<IDictionary<string, string>> Parameters { get; set; }
    }
}
