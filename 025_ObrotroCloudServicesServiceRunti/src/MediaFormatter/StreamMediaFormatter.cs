using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Obrotro.CloudServices.ServiceRuntime.ApiClient.Models;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.MediaFormatter
{
    /// <summary>
    /// Reads any body into a <typeparamref name="T"/> holding the body's bytes and media type, and
    /// writes such a model back as the raw body.
    /// </summary>
    public class StreamMediaFormatter<T> : MediaTypeFormatter where T : MediaStreamModel, new()
    {
        public StreamMediaFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/octet-stream"));
        }

        public override bool CanReadType(Type type) => typeof(MediaStreamModel).IsAssignableFrom(type);

        public override bool CanWriteType(Type type) => typeof(MediaStreamModel).IsAssignableFrom(type);

        public override async Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            // The body is copied so that the model outlives the response it was read from.
            var buffer = new MemoryStream();
            await readStream.CopyToAsync(buffer).ConfigureAwait(false);
            buffer.Position = 0;

            var model = type == typeof(T) ? new T() : (MediaStreamModel)Activator.CreateInstance(type);
            model.Stream = buffer;
            model.MediaType = content?.Headers.ContentType?.MediaType;
            return model;
        }

        public override async Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, TransportContext transportContext)
        {
            if (value is MediaStreamModel model && model.Stream != null)
            {
                await model.Stream.CopyToAsync(writeStream).ConfigureAwait(false);
            }
        }
    }
}
