/*
 * Pairs an action parameter's name with the validation attributes declared on that parameter's
 * type.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public sealed class AttributeParameter
    {
        public string Name { get; set; }

        public ICollection<ValidationAttribute> ValidationAttributes { get; set; }
    }
}
