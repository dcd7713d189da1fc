using System.ServiceModel;

namespace Obrotro.GroupPolicy.Gui
{
    /// <summary>
    /// The named-pipe contract between the COM interop snap-in, which reads the group policy object of each expanded
    /// GPEdit node, and the managed extension's node, which asks for it by node id.
    /// </summary>
    [ServiceContract]
    internal interface IGpeInfoPipe
    {
        [OperationContract]
        GpeInformation GetInformation(int nodeId);
    }
}
