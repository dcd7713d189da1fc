/*
 * Terms-of-service version, RTF content URI and an acceptance flag; ServiceHelper creates these
 * with Accepted set to false.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.UI
{
    public sealed class TermsOfServiceData
    {
        public string Version { get; set; }

        public string RtfContentUri { get; set; }

        public bool Accepted { get; set; }
    }
}
