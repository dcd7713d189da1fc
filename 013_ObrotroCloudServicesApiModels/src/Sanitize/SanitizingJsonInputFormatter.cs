/*
 * A Newtonsoft JSON input formatter that deserializes the body as usual and then runs
 * JsonSanitizer over the resulting model. It claims every request and every type, so whatever
 * reaches it is read as JSON.
 */
using System;
using System.Text;
using System.Buffers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.ObjectPool;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    public sealed class SanitizingJsonInputFormatter : NewtonsoftJsonInputFormatter
    {
        private readonly JsonSanitizer _sanitizer = new JsonSanitizer();

        public SanitizingJsonInputFormatter(ILogger logger, JsonSerializerSettings serializerSettings, ArrayPool<char> charPool, ObjectPoolProvider objectPoolProvider, MvcOptions options, MvcNewtonsoftJsonOptions jsonOptions) : base(logger, serializerSettings, charPool, objectPoolProvider, options, jsonOptions)
        {
        }

        public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, Encoding encoding)
        {
            var result = await base.ReadRequestBodyAsync(context, encoding).ConfigureAwait(false);

            // The model is changed in place rather than replaced, so the base result is returned
            // as it is. A null model is ignored by Sanitize.
            _sanitizer.Sanitize(result.Model);

            return result;
        }

        public override bool CanRead(InputFormatterContext context) => true;

        protected override bool CanReadType(Type type) => true;
    }
}
