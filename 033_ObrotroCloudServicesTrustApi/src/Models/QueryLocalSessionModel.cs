/*
 * Wraps a session id; the internal Sample property builds a fresh instance on every read.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class QueryLocalSessionModel
    {
        public string SessionId { get; set; }

        internal static QueryLocalSessionModel Sample => new QueryLocalSessionModel
        {
            SessionId = "1121211212"
        };
    }
}
