/*
 * Requests a move to a new data schema version. NewVersion must be non-empty, and the public
 * Sample asks for "2.0.0".
 */
using Obrotro.CloudServices.ApiModels.Validation;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Migration
{
    public sealed class DataSchemaUpdateModel
    {
        [Required]
        public string NewVersion
        {
            get; set;
        }

        public static DataSchemaUpdateModel Sample => new DataSchemaUpdateModel
        {
            NewVersion = "2.0.0",
        };
    }
}
