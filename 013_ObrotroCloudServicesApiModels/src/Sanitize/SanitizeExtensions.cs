/*
 * Registration helpers that replace MVC's JSON formatters with the sanitizing ones. Request bodies
 * are then cleaned after deserializing, and response objects before serializing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using System.Buffers;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public static class SanitizeExtensions
    {
        public static void UseSanitizingJsonInputFormatter(this MvcOptions opts, ILogger logger, ObjectPoolProvider objectPoolProvider)
        {
            // Both built-in JSON input formatters are removed first, so the sanitizing one,
            // appended at the end, is the only JSON reader left in the list.
            opts.InputFormatters.RemoveType<SystemTextJsonInputFormatter>();
            opts.InputFormatters.RemoveType<NewtonsoftJsonInputFormatter>();

            // Input uses default serializer settings, unlike the camelCase output settings below.
            var serializerSettings = new JsonSerializerSettings();

            var sanitizer = new SanitizingJsonInputFormatter(
                logger,
                serializerSettings,
                ArrayPool<char>.Shared,
                objectPoolProvider,
                opts,
                new MvcNewtonsoftJsonOptions());

            opts.InputFormatters.Add(sanitizer);
        }

        public static void UseSanitizingJsonOutputFormatter(this MvcOptions opts)
        {
            opts.OutputFormatters.RemoveType<SystemTextJsonOutputFormatter>();
            opts.OutputFormatters.RemoveType<NewtonsoftJsonOutputFormatter>();

            // Responses are written unindented with camelCase property names. For example, a
            // property OrderId becomes orderId.
            var serializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.None,
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                }
            };

            var sanitizer = new SanitizingJsonOutputFormatter(serializerSettings, ArrayPool<char>.Shared, opts);

            opts.OutputFormatters.Add(sanitizer);
        }
    }
}
