using System.IO;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Models
{
    /// <summary>
    /// A request or response body carried as a stream, with its media type, for a
    /// <see cref="ServiceClient"/> in Stream mode.
    /// </summary>
    public class MediaStreamModel
    {
        public Stream Stream { get; set; }

        public string MediaType { get; set; }
    }
}
