using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// Sends the HTTP requests that the SDK makes to the cloud auth services.
    /// </summary>
    public interface IRequestHandler : IDisposable
    {
        Task<ResponseMessage> SendAsync(RequestMessage request, CancellationToken cancellationToken);
    }

    /// <summary>
    /// HTTP method of a <see cref="RequestMessage"/>.
    /// </summary>
    public enum RequestMethod
    {
        Get = 0,
        Post = 1,
        Put = 2,
        Delete = 3,
        Options = 4,
        Head = 5,
        Trace = 6,
        Patch = 7
    }
}
