/*
 * Parameters for testing a RADIUS server: customer, address, port, secret, resource location and
 * NAS details. ServerPort starts at DEFAULT_SERVER_PORT, 1812, unless it is set. NasPort is
 * nullable, so it can be left out.
 */
namespace Obrotro.IdentityManagement.Client.Models.Radius
{
    public sealed class RadiusServerTestRequest
    {
        public string CustomerId { get; set; }        
        public string ServerAddress { get; set; }
        public ushort ServerPort { get; set; } = DEFAULT_SERVER_PORT;
        public string Secret { get; set; }
        public string ResourceLocation { get; set; }
        public string NasId { get; set; }
        public string NasIpAddress { get; set; }
        public ushort? NasPort { get; set; }

        public const ushort DEFAULT_SERVER_PORT = 1812;
    }
}
