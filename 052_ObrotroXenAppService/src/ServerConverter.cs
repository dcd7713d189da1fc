namespace Obrotro.XenApp.Service
{
    using System;
    using System.Collections.Generic;
    using Obrotro.IMA;
    using Obrotro.IMA.Interop;
    using Obrotro.XenApp.Commands;

    static class ServerConverter
    {
        public static ulong GetServerUid(string server, ErrorHandler handler)
        {
            // An id string is parsed directly; anything else is looked up by its upper-cased name,
            // and the result is 0 if the lookup fails.
            if (CommandsService.IsId(server))
            {
                return ImaUtil.UidStringToUInt64(server);
            }
            else
            {
                ulong retValue = 0;
                handler.CheckImaError(ImaInterop.MFSrv.GetUidByName(server.ToUpperInvariant(), out retValue), LocalizedStrings.CannotFindServerName(server), "GetUidByName", server);
                return retValue;
            }
        }

        public static string GetServerName(string uid, ErrorHandler handler)
        {
            string name;
            // On failure the error goes to the handler and the returned name may be null.
            handler.CheckImaError(ImaInterop.MFSrv.GetNameByUid(ImaUtil.UidStringToUInt64(uid), out name), LocalizedStrings.CannotFindServerUid(uid), "GetNameByUid", uid);
            return name;
        }

        /// <summary>
        /// Gets a host id given a server name.
        /// </summary>
        /// <param name="server">Server name to find as the owner of the data, or null to select the local server.</param>
        /// <param name="handler">Handler to check IMA errors with.</param>
        /// <returns>Host id corresponding to the server name given, or the local host if null server given.</returns>
        public static uint ResolveHostId(string server, ErrorHandler handler)
        {
            uint hostId;

            // No server name or UID given
            if (string.IsNullOrEmpty(server))
            {
                // An empty string is treated the same as null, meaning the local host.
                return HostId.Local.Value;
            }

            // UID given (handles .UID of Server objects specially, and converts host ids using IMA call)
            if (CommandsService.IsId(server))
            {
                return ImaUtil.GetHostIdFromUid(ImaUtil.UidStringToUInt64(server));
            }

            // Name(s) given
            hostId = 0;
            // Returns 0 when the name cannot be resolved.
            handler.CheckImaError(ImaInterop.ComSrv.GetHostIdByServerName(server, out hostId), LocalizedStrings.CannotFindServerName(server), String.Empty, server);
            return hostId;
        }

        /// <summary>
        /// Converts a CPS server data into a XAServer object.
        /// </summary>
        /// <param name="imaServer">The server data to convert.</param>
        /// <param name="handler">The handler to send error or warning messages to.</param>
        /// <returns>A complete XAServer object.</returns>
        public static XAServer ToXAServer(this CpsServerData2 imaServer, ErrorHandler handler)
        {
            if (imaServer == null)
            {
                return null;
            }
            
            XAServer server = new XAServer();

            // Take the easy properties directly.
            server.ServerName = imaServer.ServerName;
            // The id is upper-cased so that it compares consistently with ids returned elsewhere.
            server.ServerId = ImaUtil.ToUidString(imaServer.ServerUid).ToUpperInvariant();
            server.OSVersion = new Version((int)imaServer.WinNTVerMajor, (int)imaServer.WinNTVerMinor, (int)imaServer.WinNTBuild);
            server.ObrotroInstallDate = DateTime.FromFileTimeUtc(ImaUtil.ConvertFileTime(imaServer.CpsInstallDate));
            server.ObrotroInstallPath = imaServer.InstallLocation;
            server.ObrotroProductName = imaServer.Product;
            server.ObrotroServicePack = imaServer.CpsWinServicePack;
            server.ObrotroVersion = ToVersion(imaServer.CpsVersion, (int)imaServer.CpsBuild);
            server.ObrotroEdition = MiscConverter.ToProductEdition(imaServer.CpsEdition);
            server.ObrotroEditionString = imaServer.CpsEdition;
            server.FolderPath = FolderConverter.GetServerFolderPath(imaServer.ServerFolderUid, handler);
            server.IPAddresses = imaServer.TcpAddress;
            server.Is64Bit = ImaUtil.Is64BitOS(imaServer.WinNTVerMajor, imaServer.WinNTVerMinor, imaServer.PlatformId, imaServer.ProcessorArchitecture);
            server.OSServicePack = imaServer.WinNTServicePack;
            server.ZoneName = imaServer.ZoneName;
            server.ElectionPreference = MiscConverter.ToZoneElectionPreference(imaServer.ZoneRanking);
            server.LogOnsEnabled = imaServer.EnableLogOn;
            server.IcaPortNumber = (int)imaServer.IcaPort;
            server.LogOnMode = MiscConverter.ToLogOnMode(imaServer.LogonControlMode);
            server.PcmMode = MiscConverter.ToPcmMode(imaServer.PcmMode);

            // Ocassionally, we get no license server name or port from the database, so we need to query for it when returning the local server.
            if (server.ServerName.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                LoadLocalLSInfo(server, handler);
            }

            return server;
        }

        /// <summary>
        /// Loads license server name and port from IMA or registry, depending on how IMA is set up (does this by default).
        /// </summary>
        /// <param name="server">Server to add license server info to.</param>
        /// <param name="handler">Handler to return errors to.</param>
        private static void LoadLocalLSInfo(XAServer server, ErrorHandler handler)
        {
            LoadLocal(delegate
                          {
                              bool enabled;
                              string name;
                              uint port;

                              // When an IMA error is reported, the license server fields are left
                              // unset.
                              if (handler.CheckImaError(ImaInterop.MFSrv.GetLSSettings(false, false, out enabled, out name, out port), LocalizedStrings.ErrorGettingLicenseServer, "GetLSSettings", Environment.MachineName))
                              {
                                  server.LicenseServerName = name;
                                  server.LicenseServerPortNumber = (int)port;
                              }
                          });
        }

        private static void LoadLocal(Action action)
        {
            try
            {
                action();
            }
            catch (IMAException ex)
            {
                // We want to not return this information when we do not have access to it.
                LocalTrace.Instance.LogErrMsg(ex.ToString());
                // An access-denied error is logged and swallowed so the property stays unset; any
                // other IMA error is rethrown.
                if (ex.Result != IMAResult.AccessDenied)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Creates a representation of the local XenApp server.
        /// </summary>
        /// <returns>The local XenApp server object</returns>
        public static XAServer ToXAServer(ErrorHandler handler)
        {
            XAServer server = new XAServer();

            server.ServerName = Environment.MachineName;

            IList<IMA.HostId> hostList = new List<HostId>();
            // Each property is loaded in its own LoadLocal, so being denied access to one leaves
            // the others filled.
            LoadLocal(delegate
                          {
                              IList<byte> modeList;
                              IList<uint> resultList;

                              hostList.Add(IMA.HostId.Local);
                              IMA.IMAResult result = ImaInterop.MFSrv.GetLogonControlMode(hostList, out modeList, out resultList);
                              if (handler.CheckImaError(result, LocalizedStrings.ErrorReadingLocalServerInfo, "GetLogonMode", Environment.MachineName))
                              {
                                  // Only one host was queried, so only the first mode is read.
                                  server.LogOnMode = MiscConverter.ToLogOnMode(modeList[0]);
                              }
                          });

            LoadLocal(delegate
                          {
                              byte pcmMode;
                              if (handler.CheckImaError(ImaInterop.MFSrv.GetPcmMode(out pcmMode), LocalizedStrings.ErrorReadingLocalServerInfo, "GetPcmMode", Environment.MachineName))
                              {
                                  server.PcmMode = MiscConverter.ToPcmMode(pcmMode);
                              }
                          });

            LoadLocal(delegate
                          {
                              bool logOnsEnabled;
                              if (handler.CheckImaError(ImaInterop.MFSrv.QueryEnableLogOnLocal(out logOnsEnabled), LocalizedStrings.ErrorReadingLocalServerInfo, "QueryEnableLogonLocal", Environment.MachineName))
                              {
                                  server.LogOnsEnabled = logOnsEnabled;
                              }
                          });

            LoadLocal(delegate
                          {
                              string productEdition;
                              if (handler.CheckImaError(ImaInterop.MFSrv.QueryLocalServerProductFeature(out productEdition), LocalizedStrings.ErrorReadingLocalServerInfo, "QueryLocalServerProductFeature", Environment.MachineName))
                              {
                                  server.ObrotroEdition = MiscConverter.ToProductEdition(productEdition);
                                  server.ObrotroEditionString = productEdition;
                              }
                          });

            LoadLocal(delegate
                          {
                              string obrotroVersionStr;
                              if (handler.CheckImaError(ImaInterop.MFSrv.QueryLocalServerProductVersion(out obrotroVersionStr), LocalizedStrings.ErrorReadingLocalServerInfo, "QueryLocalServerProductVersion", Environment.MachineName))
                              {
                                  // The build is given as 0 because only the version string is
                                  // available here.
                                  server.ObrotroVersion = ToVersion(obrotroVersionStr, 0);
                              }
                          });

            LoadLocal(delegate
                          {
                              HostRecord host;
                              IMAResult result = Obrotro.IMA.Interop.ImaInterop.ImaSystem.GetThisHost(out host);
                              if (handler.CheckImaError(result, LocalizedStrings.ErrorReadingLocalServerInfo, "GetThisHost", Environment.MachineName))
                              {
                                  server.ZoneName = host.ZoneName;
                                  server.ElectionPreference = MiscConverter.ToZoneElectionPreference(host.MasterRanking);
                              }
                          });

            return server;
        }
        
        /// <summary>
        /// Converts to version string and build number to .NET version.
        /// </summary>
        /// <param name="version">The version string.</param>
        /// <param name="build">The build number.</param>
        /// <returns>The corresponding version object.</returns>
        internal static Version ToVersion(string version, int build)
        {
            // Throws on a null or malformed version string; only its major and minor parts are
            // kept.
            Version baseVersion = new Version(version);
            return new Version(baseVersion.Major, baseVersion.Minor, build);
        }

        /// <summary>
        /// Resolves UIDs of servers to names of servers (using Ocean or the Directory Server).
        /// </summary>
        /// <param name="uids">List of UIDs to resolve.</param>
        /// <param name="handler">The handler to send error or warning messages to.</param>
        /// <returns>Array of hostnames (not FQDN).</returns>
        internal static string[] ResolveServerNames(ulong[] uids, ErrorHandler handler)
        {
            List<string> names = new List<string>();
            string name;
            uint hostId;
            foreach (ulong uid in uids)
            {
                hostId = ImaUtil.GetHostIdFromUid(uid);
                // UIDs that cannot be resolved are reported and skipped, so the names may not line
                // up with the uids by index.
                if (handler.CheckImaError(ImaInterop.ComSrv.GetServerNameByHostId(hostId, out name), LocalizedStrings.CannotFindServerUid(ImaUtil.ToUidString(uid)), "GetServerNameByHostID", hostId))
                {
                    names.Add(name);
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// Resolves names of servers to UIDs of servers (using Ocean or the Directory Server).
        /// </summary>
        /// <param name="names">List of names to resolve.</param>
        /// <param name="handler">The handler to send error or warning messages to.</param>
        /// <returns>Array of server UIDs.</returns>
        internal static ulong[] ToServerUids(string[] names, ErrorHandler handler)
        {
            List<ulong> uids = new List<ulong>();
            ulong uid;
            foreach (string name in names)
            {
                // Names that fail to resolve are reported and skipped, so the result may be
                // shorter than the input.
                if (handler.CheckImaError(ImaInterop.ComSrv.GetServerUid(name, ImaUtil.ImaObjectMFServer, out uid), LocalizedStrings.CannotFindServerName(name), "GetServerUid", name))
                {
                    uids.Add(uid);
                }
            }

            return uids.ToArray();
        }

        /// <summary>
        /// Converts a CPS server data record into the server's configuration. The fields are read
        /// back the way ServerConfigurationModel writes them: the compression level and the Flash
        /// option one higher than stored, the graphics memory in kilobytes.
        /// </summary>
        /// <param name="data">The server data to convert.</param>
        /// <returns>The configuration, without the browser, printer, HMR, restart and extended settings.</returns>
        internal static XAServerConfiguration ToXAServerConfiguration(CpsServerData2 data)
        {
            XAServerConfiguration config = new XAServerConfiguration();
            config.ServerName = data.ServerName;
            config.AcrUseFarmSettings = data.UseFarmAcrSetting;
            config.AcrEnabled = data.EnableAcr;
            config.AcrLogReconnections = data.LogAcrAttempts;
            config.DisplayUseFarmSettings = data.UseFarmIcaDisplaySettings;
            config.DisplayDiscardQueuedImages = data.NoRedundantGraphics;
            config.DisplayCacheImageForSmoothScrolling = data.AlternateCachingMethod;
            config.DisplayMaximumGraphicsMemory = (int)(data.IcaVideoBufferSize / 1024);
            config.DisplayDegradationBias = data.DegradationBias ? DegradationBias.ColorDepth : DegradationBias.Resolution;
            config.DisplayNotifyUser = data.NotifyDegradation;
            config.KeepAliveUseFarmSettings = data.UseFarmIcaKeepAliveSetting;
            config.KeepAliveEnabled = data.EnableIcaKeepAlive;
            config.KeepAliveTimeout = (int)data.IcaKeepAliveTimeout;
            config.LicenseServerUseFarmSettings = data.UseFarmLicenseServerSetting;
            config.LicenseServerName = data.LicenseServerName;
            config.LicenseServerPortNumber = (int)data.LicenseServerPort;
            config.CpuUseFarmSettings = data.UseFarmCpuManagementSetting;
            config.MemoryUseFarmSettings = data.UseFarmMemOptSetting;
            config.MemoryOptimizationEnabled = data.EnableMemOpt;
            config.ContentRedirectionUseFarmSettings = data.UseFarmContentRedirectionSetting;
            config.ContentRedirectionEnabled = data.EnableContentRedirection;
            config.RemoteConsoleUseFarmSettings = data.UseFarmRemoteConsoleConnectionsSetting;
            config.RemoteConsoleEnabled = data.EnableRemoteConsoleConnections;
            config.SnmpUseFarmSettings = data.UseFarmSnmpSetting;
            config.SnmpLogOnEnabled = data.EnableSnmpLogOnTrap;
            config.SnmpLogOffEnabled = data.EnableSnmpLogOffTrap;
            config.SnmpDisconnectEnabled = data.EnableSnmpDiscTrap;
            config.SnmpLimitEnabled = data.EnableSnmpThresholdReachedTrap;
            config.SnmpLimitPerServer = (int)data.SnmpSessionThreshold;
            config.BrowserAccelerationUseFarmSettings = data.UseFarmSsbaSetting;
            config.BrowserAccelerationEnabled = data.EnableBrowserAcceleration;
            config.BrowserAccelerationCompressionEnabled = data.BACompressJpeg;
            config.BrowserAccelerationCompressionLevel = (CompressionLevel)(data.BACompressionLevel + 1);
            config.BrowserAccelerationVariableImageCompression = data.BAAdaptiveCompression;
            config.FlashAccelerationUseFarmSettings = data.UseFarmSsfaSetting;
            config.FlashAccelerationEnabled = data.EnableFlashAcceleration;
            config.FlashAccelerationOption = (FlashAccelerationOption)(data.FAOptimizationLevel + 1);
            config.MultimediaAccelerationUseFarmSettings = data.UseFarmSsmaSetting;
            config.MultimediaAccelerationEnabled = data.EnableMultimediaAcceleration;
            config.MultimediaAccelerationDefaultBuffer = data.MAUseDefaultBufferSize;
            config.MultimediaAccelerationCustomBuffer = (int)data.MABufferSize;
            config.XmlServiceTrustRequests = data.TrustXmlRequests;
            config.CpuManagementLevel = (CpuManagementLevel)data.CpuManagementLevel;
            return config;
        }

        /// <summary>
        /// Converts a legacy CPS server data record into the server's configuration. The legacy
        /// record has the CPU management switch instead of the level, and the virtual IP settings.
        /// </summary>
        /// <param name="data">The server data to convert.</param>
        /// <returns>The configuration, without the browser, printer, HMR and extended settings.</returns>
        internal static XAServerConfiguration ToXAServerConfiguration(CpsServerData data)
        {
            XAServerConfiguration config = new XAServerConfiguration();
            config.ServerName = data.ServerName;
            config.AcrUseFarmSettings = data.UseFarmAcrSetting;
            config.AcrEnabled = data.EnableAcr;
            config.AcrLogReconnections = data.LogAcrAttempts;
            config.DisplayUseFarmSettings = data.UseFarmIcaDisplaySettings;
            config.DisplayDiscardQueuedImages = data.NoRedundantGraphics;
            config.DisplayCacheImageForSmoothScrolling = data.AlternateCachingMethod;
            config.DisplayMaximumGraphicsMemory = (int)(data.IcaVideoBufferSize / 1024);
            config.DisplayDegradationBias = data.DegradationBias ? DegradationBias.ColorDepth : DegradationBias.Resolution;
            config.DisplayNotifyUser = data.NotifyDegradation;
            config.KeepAliveUseFarmSettings = data.UseFarmIcaKeepAliveSetting;
            config.KeepAliveEnabled = data.EnableIcaKeepAlive;
            config.KeepAliveTimeout = (int)data.IcaKeepAliveTimeout;
            config.LicenseServerUseFarmSettings = data.UseFarmLicenseServerSetting;
            config.LicenseServerName = data.LicenseServerName;
            config.LicenseServerPortNumber = (int)data.LicenseServerPort;
            config.CpuUseFarmSettings = data.UseFarmCpuManagementSetting;
            config.MemoryUseFarmSettings = data.UseFarmMemOptSetting;
            config.MemoryOptimizationEnabled = data.EnableMemOpt;
            config.ContentRedirectionUseFarmSettings = data.UseFarmContentRedirectionSetting;
            config.ContentRedirectionEnabled = data.EnableContentRedirection;
            config.RemoteConsoleUseFarmSettings = data.UseFarmRemoteConsoleConnectionsSetting;
            config.RemoteConsoleEnabled = data.EnableRemoteConsoleConnections;
            config.SnmpUseFarmSettings = data.UseFarmSnmpSetting;
            config.SnmpLogOnEnabled = data.EnableSnmpLogOnTrap;
            config.SnmpLogOffEnabled = data.EnableSnmpLogOffTrap;
            config.SnmpDisconnectEnabled = data.EnableSnmpDiscTrap;
            config.SnmpLimitEnabled = data.EnableSnmpThresholdReachedTrap;
            config.SnmpLimitPerServer = (int)data.SnmpSessionThreshold;
            config.BrowserAccelerationUseFarmSettings = data.UseFarmSsbaSetting;
            config.BrowserAccelerationEnabled = data.EnableBrowserAcceleration;
            config.BrowserAccelerationCompressionEnabled = data.BACompressJpeg;
            config.BrowserAccelerationCompressionLevel = (CompressionLevel)(data.BACompressionLevel + 1);
            config.BrowserAccelerationVariableImageCompression = data.BAAdaptiveCompression;
            config.FlashAccelerationUseFarmSettings = data.UseFarmSsfaSetting;
            config.FlashAccelerationEnabled = data.EnableFlashAcceleration;
            config.FlashAccelerationOption = (FlashAccelerationOption)(data.FAOptimizationLevel + 1);
            config.MultimediaAccelerationUseFarmSettings = data.UseFarmSsmaSetting;
            config.MultimediaAccelerationEnabled = data.EnableMultimediaAcceleration;
            config.MultimediaAccelerationDefaultBuffer = data.MAUseDefaultBufferSize;
            config.MultimediaAccelerationCustomBuffer = (int)data.MABufferSize;
            config.XmlServiceTrustRequests = data.TrustXmlRequests;
            config.CpuManagementLevel = data.EnableCpuManagement ? CpuManagementLevel.ResourceBased : CpuManagementLevel.NoManagement;
            config.VirtualIPEnabled = data.EnableVip;
            config.VirtualIPLoopbackEnabled = data.EnableVipLoopback;
            config.VirtualIPLoggingEnabled = data.EnableVipLogging;
            config.VirtualIPUseFarmLoggingSettings = data.InheritVipLogging;
            return config;
        }

        /// <summary>
        /// Adds the printing bandwidth of a server to its configuration.
        /// </summary>
        internal static void FillServerConfiguration(XAServerConfiguration config, ImaNetworkDcpsPrint data)
        {
            config.PrinterBandwidth = (int)data.Bandwidth;
        }

        /// <summary>
        /// Adds the browser settings of a server to its configuration; the UDP listener is on when
        /// TCP is not disabled, the inverse of what SetBrowser stores.
        /// </summary>
        internal static void FillServerConfiguration(XAServerConfiguration config, DcpsBrowserSrvData data)
        {
            config.BrowserUdpListener = !data.DisableTcp;
            config.BrowserRespondToClientBroadcasts = data.RespondToBroadcasts;
        }

        /// <summary>
        /// Adds the extended settings of a server to its configuration.
        /// </summary>
        internal static void FillServerConfiguration(XAServerConfiguration config, CpsServerDataExt data)
        {
            config.ShadowLoggingEnabled = data.EnableShadowLogging;
            config.XmlServicePortNumber = data.XmlPortNumber;
            config.SnmpEnabled = data.EnableSnmpAgent;
        }
    }
}
