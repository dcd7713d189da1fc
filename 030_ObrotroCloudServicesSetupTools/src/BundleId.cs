namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Identifies a setup bundle that <see cref="SystemInformation"/> recognises by its upgrade code.
    /// </summary>
    public enum BundleId
    {
        ObrotroEdgeService
    }
}
