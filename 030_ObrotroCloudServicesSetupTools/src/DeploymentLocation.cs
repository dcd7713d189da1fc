namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// The cloud deployment a setup bundle is built for; the bundle's tag names it.
    /// </summary>
    public enum DeploymentLocation
    {
        Commercial
    }
}
