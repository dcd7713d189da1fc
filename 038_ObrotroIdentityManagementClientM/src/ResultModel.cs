/*
 * Pairs a result of type T with the HTTP response headers that came with it.
 */
using System.Net.Http.Headers;

namespace Obrotro.IdentityManagement.Client.Models
{
    public class ResultModel<T>
    {
        public HttpResponseHeaders ResponseHeaders { get; set; }

        public T Result { get; set; }
    }
}
