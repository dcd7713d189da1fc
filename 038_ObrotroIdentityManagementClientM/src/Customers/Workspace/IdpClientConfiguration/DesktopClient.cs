/*
 * Desktop platform setting holding one shareIDPsessions flag, which defaults to false.
 */
namespace Obrotro.IdentityManagement.Client.Models.Customers.Workspace.IdpClientConfiguration
{
    public class DesktopClient
    {
        public bool shareIDPsessions { get; set; }
    }
}
