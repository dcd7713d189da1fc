using Obrotro.XenApp.Commands;
using System.ServiceModel;

namespace Obrotro.XenApp.Service
{
    #region Zone Tasks Contracts

    /// <summary>
    /// Service contract for zone tasks.
    /// </summary>
    [ServiceContract]
    public interface IZoneTasks
    {
        /// <summary>
        /// Wrapper for Get-XAZone; gets Data Collector zones within the XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetZoneResults GetZone(GetZoneParams input);

        /// <summary>
        /// Wrapper for Set-XAServerZone; sets the Data Collector zone name of a XenApp Server and sets
        /// its election preference if one is supplied.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        TaskResults SetServerZone(SetServerZoneParams input);

        /// <summary>
        /// Wrapper for Get-XAZone; gets host names of all Data Collector zones within the XenApp farm.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [OperationContract]
        GetZoneHostResults GetZoneHosts(GetZoneParams input);
    }
    #endregion
}
