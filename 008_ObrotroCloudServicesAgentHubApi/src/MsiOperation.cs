namespace Obrotro.CloudServices.AgentHub.Api
{
    /// <summary>
    /// The operation we're asking AgentHub to do on our behalf.
    /// </summary>
    public enum MsiOperation
    {
        /// <summary>
        /// Explicit values.
        /// </summary>
        UnInstall = 0,
        GetProducts = 1
    }
}
