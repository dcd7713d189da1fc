/*
 * Native mobile client setting holding one webviewType string.
 */
namespace Obrotro.IdentityManagement.Client.Models.Customers.Workspace.IdpClientConfiguration
{
	public class NativeClient
	{
		public string webviewType { get; set; }
	}
}
