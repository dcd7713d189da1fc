/*
 * A cached item: its collection, key, string data and etag.
 */
namespace Obrotro.IdentityManagement.Client.Models.Cache
{
    public class CacheItemResultModel
    {
        public string collection { get; set; }
        public string key { get; set; }
        public string data { get; set; }
        public string etag { get; set; }
    }
}
