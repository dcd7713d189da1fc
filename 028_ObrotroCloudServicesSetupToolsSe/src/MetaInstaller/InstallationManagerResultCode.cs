/*
 * Integer installation manager result codes, with zero for success and one code for cancellation.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.MetaInstaller
{
    public static class InstallationManagerResultCode
    {
        public const int Success = 0;

        public const int Canceled = -2147023294; //0x80070642
    }
}
