namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// The cloud environment a connector is registered with.
    /// </summary>
    public enum CwsEnvironment
    {
        Production,
        Staging,
        Test
    }
}
