/*
 * Marks parameters or properties whose string values the sanitizers clean.
 */
using System;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class SanitizeAttribute : Attribute
    {
    }
}
