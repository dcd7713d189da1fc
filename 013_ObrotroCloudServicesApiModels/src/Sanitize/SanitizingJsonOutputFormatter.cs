using System;
using System.Text;
using System.Buffers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.ObjectPool;
using Microsoft.AspNetCore.Mvc.Formatters;

namespace Obrotro.CloudServices.ApiModels.Sanitize
{
    /// <summary>
    /// Strips listed characters from marked properties of the response object just before it is
    /// serialized.
    /// </summary>
    public sealed class SanitizingJsonOutputFormatter : NewtonsoftJsonOutputFormatter
    {
        private readonly JsonSanitizer _sanitizer = new JsonSanitizer();

        public SanitizingJsonOutputFormatter(JsonSerializerSettings serializerSettings, ArrayPool<char> charPool, MvcOptions mvcOptions) : base(serializerSettings, charPool, mvcOptions)
        {
        }

        public override Task WriteResponseBodyAsync(OutputFormatterWriteContext context, System.Text.Encoding selectedEncoding)
        {
            // The response object is changed in place, so an object held elsewhere, such as a
            // cached instance, keeps the stripped values. A bare string response is not changed,
            // because the new string returned is discarded.
            _sanitizer.Sanitize(context.Object);

            return base.WriteResponseBodyAsync(context, selectedEncoding);
        }

        protected override bool CanWriteType(Type type) => true;

        /// <summary>
        /// Defers to the base check, so only results matching a supported content type are
        /// claimed and the selected content type is set on the response.
        /// </summary>
        public override bool CanWriteResult(OutputFormatterCanWriteContext context) => base.CanWriteResult(context);
    }
}
