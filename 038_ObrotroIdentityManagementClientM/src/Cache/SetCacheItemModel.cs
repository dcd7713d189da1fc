/*
 * Body for storing a cache item: string data, an etag and an integer ttl.
 */
namespace Obrotro.IdentityManagement.Client.Models.Cache
{
    public class SetCacheItemModel
    {
        public string data { get; set; }
        public string etag { get; set; }
        public int ttl { get; set; }
    }
}
