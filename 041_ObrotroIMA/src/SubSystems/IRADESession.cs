/*
 * Declares the RADE session subsystem's operations: pushing LS settings, issuing launch tickets
 * and references, granting online, local and offline licenses, and reporting application start,
 * close, failure, keep-alive and session reset. Every method uses Best routing and returns an
 * IMAResult, and most take the remote host id first. Event ids do not follow declaration order, so
 * the attribute number, not the method's position, gives each method its id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obrotro.IMA.SubSystems
{
    //An interface between calls from RADE Eventframework to 
    //business logic layer
    [SubSystemInterface(SubSystemId.RADESession)]
    public interface IRADESession
    {
        [EventHandler((ushort)1, Routing = EventRouting.Best)]
        IMAResult UpdateLSSettings(String LSHostName, UInt32 LSPortNumber);
        [EventHandler((ushort)2, Routing = EventRouting.Best)]
        IMAResult PushLicConfigData(String LSHostName, UInt32 LSPortNumber, String ProductVersion);

        /// <summary>
        /// The ticket comes back as a byte list, the same type as the Ticket argument of GetLicense
        /// and GetOfflineLicense.
        /// </summary>
        [EventHandler((ushort)3, Routing = EventRouting.Best)]
        IMAResult GetRadeLaunchTicket(HostId remoteHostId, string UserName, string Password, string Domain, uint TimeToLive, out IList<byte> Ticket);
        /// <summary>
        /// The out LaunchReference comes before the TimeToLive input, and it is a List rather than
        /// the IList used for tickets.
        /// </summary>
        [EventHandler((ushort)13, Routing = EventRouting.Best)]
        IMAResult GetRadeLaunchReference(HostId remoteHostId, string LaunchXmlData, out List<byte> LaunchReference, uint TimeToLive);
        /// <summary>
        /// Inputs and outputs interleave here: SessionType is an input placed after the out
        /// SessionGuid, so callers must follow this exact order.
        /// </summary>
        [EventHandler((ushort)4, Routing = EventRouting.Best)]
        IMAResult GetLicense(HostId remoteHostId, IList<byte> Ticket, string ClientId, string ClientName, out String SessionGuid, Byte SessionType, out HostId HostId, out String LicenseAnnoyanceMsg, out uint OffLineLicenseLeasePeriod);
        /// <summary>
        /// Here SessionType is a uint placed last, whereas GetLicense takes it as a Byte.
        /// </summary>
        [EventHandler((ushort)5, Routing = EventRouting.Best)]
        IMAResult GetLicenseForLocalSession(HostId remoteHostId, String ClientId, string UserName, string Domain, bool bDoReconnectedSession, out String SessionGuid, bool bLockSession, out String LicenseAnnoyanceMsg, uint SessionType );

        /// <summary>
        /// Takes the same parameters as GetLicense, with UserName and Domain appended at the end.
        /// </summary>
        [EventHandler((ushort)19, Routing = EventRouting.Best)]
        IMAResult GetOfflineLicense(HostId remoteHostId, IList<byte> Ticket, string ClientId, string ClientName, out String SessionGuid, Byte SessionType, out HostId HostId, out String LicenseAnnoyanceMsg, out uint OffLineLicenseLeasePeriod, String UserName, String Domain );

        [EventHandler((ushort)6, Routing = EventRouting.Best)]
        IMAResult AppStarted(HostId remoteHostId, String SessionGuid, String ClientId, String ClientName, String AppId, String AppBrowserName, String FriendlyName, String UNCPath);
        [EventHandler((ushort)10, Routing = EventRouting.Best)]
        IMAResult AppClosed(HostId remoteHostId, String SessionGuid, String ClientId, String AppId);
        [EventHandler((ushort)7, Routing = EventRouting.Best)]
        IMAResult AppLaunchFailed(HostId remoteHostId, String SessionGuid, String ClientId, String ClientName, String AppId, String AppBrowserName, String FriendlyName, String UNCPath, String ErrorString);
        [EventHandler((ushort)12, Routing = EventRouting.Best)]
        IMAResult ReportPreLaunchError(HostId remoteHostId, String ClientName, String AppName, String FriendlyName, String UNCPath, String ErrorString);
        [EventHandler((ushort)8, Routing = EventRouting.Best)]
        IMAResult KeepAliveMessage(HostId remoteHostId, String SessionGuid, String ClientId);

        /// <summary>
        /// Takes four string arrays named after the per-application fields that AppStarted receives
        /// one at a time.
        /// </summary>
        [EventHandler((ushort)9, Routing = EventRouting.Best)]
        IMAResult ResetSession(HostId remoteHostId, String SessionGuid, Byte SessionType, String ClientId, String ClientName, String UserName, string Domain, string[] AppId, string[] AppBrowserName, string[] FriendlyName, string[] UNCPath);

        /// <summary>
        /// The only method here that returns a host id without first taking a remote host.
        /// </summary>
        [EventHandler((ushort)11, Routing = EventRouting.Best)]
        IMAResult RequestNewHost(String SessionGuid, String ClientId, out HostId HostId);

        // Offline applications license interfaces.

        #region Offline Licensing Interfaces
        [EventHandler((ushort)14, Routing = EventRouting.Best)]
        IMAResult RemoveOfflineLicense(HostId remoteHostId, string userName);

        /// <summary>
        /// Unlike RemoveOfflineLicense, this renewal is keyed by session and client rather than by
        /// user name, and it returns a lease period.
        /// </summary>
        [EventHandler((ushort)16, Routing = EventRouting.Best)]
        IMAResult RenewOfflineLicense(HostId remoteHostId, string SessionGuid, string ClientId, string ClientName,
            out uint OffLineLicenseLeasePeriod);
 
        /// <summary>
        /// This local variant is keyed by user name only.
        /// </summary>
        [EventHandler((ushort)20, Routing = EventRouting.Best)]
        IMAResult RenewOfflineLocalLicense(HostId remoteHostId, string UserName, out uint OffLineLicenseLeasePeriod);
 
        [EventHandler((ushort)22, Routing = EventRouting.Best)]
        IMAResult GetDefaultLicenseLeasePeriod(out uint OffLineLicenseLeasePeriod);
 
        /// <summary>
        /// Returns the minimum and maximum lease period as separate out values.
        /// </summary>
        [EventHandler((ushort)23, Routing = EventRouting.Best)]
        IMAResult GetLicenseLeasePeriodRange(out uint MinRange, out uint MaxRange);
        #endregion
   }
}
