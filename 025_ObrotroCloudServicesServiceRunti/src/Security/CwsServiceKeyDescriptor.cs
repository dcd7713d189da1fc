namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Security
{
    /// <summary>
    /// Input for <see cref="CwsServiceKeyHandler.CreateKey"/>; ServiceName and TargetUrl are required.
    /// </summary>
    public sealed class CwsServiceKeyDescriptor
    {
        public string ServiceName { get; set; }

        public string InstanceId { get; set; }

        public string TargetUrl { get; set; }

        public string SigningAlgorithm { get; set; }
    }
}
