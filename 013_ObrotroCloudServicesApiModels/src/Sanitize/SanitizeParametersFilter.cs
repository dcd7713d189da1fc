/*
 * An action filter that cleans the arguments whose parameters carry [Sanitize] before the action
 * runs. A string argument is replaced in ActionArguments. Any other argument has its own marked
 * string properties rewritten by reflection. Unlike JsonSanitizer, it does not recurse into nested
 * objects or collections, and it scans properties on every call instead of caching them.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public sealed class SanitizeParametersFilter : IAsyncActionFilter
    {
        private readonly AttributeParametersCache _parameters = new AttributeParametersCache();

        public async Task OnActionExecutionAsync(ActionExecutingContext actionContext, ActionExecutionDelegate next)
        {
            var requiredParameters = _parameters.GetParametersMarketWith<SanitizeAttribute>(actionContext);

            SanitizeParameters(actionContext, requiredParameters);

            // next runs only after sanitizing, so the action receives the cleaned arguments.
            await next().ConfigureAwait(false);
        }

        private static void SanitizeParameters(ActionExecutingContext actionContext, ICollection<AttributeParameter> requiredParameters)
        {
            if (requiredParameters == null)
                return;

            foreach (var parameter in requiredParameters)
            {
                // Parameters that are absent from ActionArguments or bound to null are skipped.
                if (!actionContext.ActionArguments.TryGetValue(parameter.Name, out object value) || value == null)
                    continue;

                if (value is string valueString)
                {
                    valueString = ControlCharacterSanitizer.Remove(valueString);
                    // Strings are immutable, so the cleaned copy has to be stored back under the
                    // parameter name.
                    actionContext.ActionArguments[parameter.Name] = valueString;
                }
                else
                {
                    foreach (var item in value.GetType().GetProperties())
                    {
                        var attributes = item.GetCustomAttributes<SanitizeAttribute>();
                        if (attributes.Any()) 
                        {
                            var sanitizedValue = item.GetValue(value) as string;
                            // Only null is skipped here, so empty strings still go through Remove.
                            if (sanitizedValue != null)
                            {
                                sanitizedValue = ControlCharacterSanitizer.Remove(sanitizedValue);
                                item.SetValue(value, sanitizedValue);
                            }
                        }
                    }
                }
            }
        }
    }
}
