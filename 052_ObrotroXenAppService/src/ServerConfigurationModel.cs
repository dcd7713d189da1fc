/*
 * Reads and writes per-server settings through the IMA interop layer, adding loaded configurations
 * to this model and recording IMA errors in Handler. GetServerConfiguration upper-cases the names
 * and tries LoadServerConfig, which uses GetServerDataByName2. If that throws an IMAException
 * carrying ImaResultInvalidMessage, it retries with LoadServerConfigLegacy. Both loaders convert
 * the per-server records into one array, fill in browser, printer, HMR and (newer path only)
 * reboot data in place by index, and add extended data unless CommonDataOnly is set. SetServers
 * resolves uids, applies HMR and reboot settings in bulk, then for each server writes an XML
 * change document and, when that succeeds and the uid is nonzero, browser and printer settings.
 * Callers read the outcome through GetServerConfigurationResults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;
using System.Xml.Linq;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Holds the XAServerConfiguration items gathered by the load methods, while Handler collects
    /// IMA errors and the pass-through items reported by SetServers.
    /// </summary>
    class ServerConfigurationModel : TraceModel<XAServerConfiguration>
    {
        #region Constructors
        /// <summary>
        /// Leaves CommonDataOnly at its default of false, so loading also fetches extended server
        /// data.
        /// </summary>
        public ServerConfigurationModel(String msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Passing true for commonDataOnly makes both loaders skip LoadExtData, so results carry
        /// only the data from the main, browser, printer, HMR and reboot calls.
        /// </summary>
        public ServerConfigurationModel(String msg, bool commonDataOnly)
            : base(msg)
        {
            this.CommonDataOnly = commonDataOnly;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read only by the two loaders, where it decides whether LoadExtData runs.
        /// </summary>
        private bool CommonDataOnly { get; set; }
        
        public GetServerConfigurationResults GetServerConfigurationResults
        {
            get
            {
                // Builds a new results object on every read, pairing the model's current Items
                // with Handler.Errors, so it reflects whatever was loaded and reported up to that
                // moment.
                GetServerConfigurationResults results = new GetServerConfigurationResults();
                results.Servers = Items;
                results.ErrorItems = Handler.Errors;
                return results;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Newer load path: fetches base data for all names in one call, drops servers whose
        /// per-entry result is an error, enriches the rest and adds them to the model.
        /// </summary>
        private void LoadServerConfig(string[] names)
        {
            using (TraceModelBase t = new TraceModelBase("LoadServerConfig", Handler))
            {
                CpsServerData2[] data;
                IMAResult res = ImaInterop.MFSrv.GetServerDataByName2(names, out data);

                // A Failure result is turned into an IMAException with ImaResultInvalidMessage,
                // which is exactly what GetServerConfiguration catches to switch to the legacy
                // call; nothing has been added to the model yet at this point.
                if (res == IMAResult.Failure)
                {
                    throw new IMAException(ImaUtil.ImaResultInvalidMessage);
                }

                // Any other top-level error is reported through Handler, and the method returns
                // without adding servers.
                if (!Handler.CheckImaError(res, LocalizedStrings.ErrorReadingServerConfiguration, "GetServerDataByName2", names))
                {
                    return;
                }

                List<CpsServerData2> returnList = new List<CpsServerData2>();
                // Entries in data are matched to names by index; a failed entry is reported with
                // that server's name and left out of returnList.
                for (int i = 0; i < data.Length; i++)
                {
                    CpsServerData2 d = data[i];
                    res = new IMAResult((int)d.Result);
                    if (Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(names[i]), "", names[i]) == true)
                    {
                        returnList.Add(d);
                    }
                }

                // Both arrays come from the filtered list, so obrotroServers[i] and uids[i]
                // describe the same server, but their indices no longer line up with names once an
                // entry has been dropped.
                XAServerConfiguration[] obrotroServers = returnList.Select(s => ServerConverter.ToXAServerConfiguration(s)).ToArray();
                ulong[] uids = returnList.Select(s => s.ServerUid).ToArray();

                // Each loader writes into the same array elements in place, so the configurations
                // passed to AddRange already hold the merged data. A failing loader only reports
                // its error, and the affected fields keep the values the converter gave them.
                LoadBrowserData(obrotroServers, uids);
                LoadPrinterData(obrotroServers, uids);
                LoadHmrData(obrotroServers, uids);
                LoadRebootSchedule(obrotroServers, uids);

                if (!CommonDataOnly)
                {
                    LoadExtData(obrotroServers);
                }
                this.AddRange(obrotroServers);
            }
        }

        /// <summary>
        /// Fallback load path using GetServerDataByName; it mirrors LoadServerConfig but reads no
        /// reboot schedule.
        /// </summary>
        private void LoadServerConfigLegacy(string[] names)
        {
            using (new TraceModelBase("LoadServerConfigLegacy", Handler))
            {
                CpsServerData[] data;
                IMAResult res = ImaInterop.MFSrv.GetServerDataByName(names, out data);
                // The result of this check does not decide whether the method continues; the loop
                // below still runs over data.
                Handler.CheckImaError(res, LocalizedStrings.ErrorReadingServerConfiguration, "GetServerDataByName", names);

                List<CpsServerData> returnList = new List<CpsServerData>();
                for (int i = 0; i < data.Length; i++)
                {
                    CpsServerData d = data[i];
                    res = new IMAResult((int)d.Result);
                    if (Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(names[i]), "", names[i]) == true)
                    {
                        returnList.Add(d);
                    }
                }

                // As in the newer path, conversions and uids are taken from the filtered list so
                // their indices stay paired.
                XAServerConfiguration[] obrotroServers = returnList.Select(s => ServerConverter.ToXAServerConfiguration(s)).ToArray();
                ulong[] uids = returnList.Select(s => s.ServerUid).ToArray();

                LoadBrowserData(obrotroServers, uids);
                LoadPrinterData(obrotroServers, uids);
                LoadHmrData(obrotroServers, uids);

                if (!CommonDataOnly)
                {
                    LoadExtData(obrotroServers);
                }
                this.AddRange(obrotroServers);
            }
        }

        /// <summary>
        /// Entry point for reading configuration; fills the model for the given server names and
        /// leaves errors in Handler.
        /// </summary>
        internal void GetServerConfiguration(string[] names)
        {
            if (names == null)
            {
                // A null array is rejected, while an empty one returns at once without any IMA
                // call.
                throw new ArgumentNullException("names");
            }

            if (names.Length == 0)
            {
                return;
            }

            for (int i = 0; i < names.Length; i++)
            {
                // The caller's array is changed in place, so a name such as "srv01" becomes
                // "SRV01" for the caller too, and the later error messages use the upper-cased
                // form.
                names[i] = names[i].ToUpperInvariant();
            }
            
            try
            {
                LoadServerConfig(names);
            }

            // A failure of the newer call is raised as ImaResultInvalidMessage.
            // In this case we'll try the legacy call.
            catch (IMAException imae)
            {
                // Only the invalid-message case falls back; any other IMAException is rethrown
                // unchanged.
                if (imae.Result != ImaUtil.ImaResultInvalidMessage)
                {
                    throw;
                }

                // The newer call threw before adding anything, so running the legacy load does not
                // duplicate items.
                LocalTrace.TraceInformation(imae.Message);
                LoadServerConfigLegacy(names);
            }
        }

        /// <summary>
        /// Reads reboot settings for all uids in one call and copies them onto config, pairing
        /// results[i] and settings[i] with config[i] and uids[i].
        /// </summary>
        private void LoadRebootSchedule(XAServerConfiguration[] config, ulong[] uids)
        {
            List<ulong> servers = new List<ulong>(uids);
            RebootSettings[] settings;
            List<int> results;
            IMAResult res = ImaInterop.ComSrv.GetServerRebootSettings(servers, out settings, out results);
            // If the bulk call fails, no reboot fields are touched.
            if (Handler.CheckImaError(res, LocalizedStrings.ErrorReadingFarmConfiguration, "GetServerRebootSettings", uids))
            {
                for (int i = 0; i < results.Count; i++)
                {
                    res = new IMAResult(results[i]);
                    if (Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(config[i].ServerName), "GetServerRebootSettings", uids[i]))
                    {
                        config[i].RestartsEnabled = settings[i].RebootOn;
                        // Converts the stored tick value with ImaUtil.ToDateTime; SetReboot writes
                        // this same field from DateTime.ToFileTimeUtc.
                        config[i].RestartFrom = ImaUtil.ToDateTime(settings[i].ImaTicks);
                        config[i].UtcOffset = settings[i].UtcOffset;
                        config[i].RestartFrequency = (int)settings[i].RebootFreq;
                    }
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads HMR settings keyed by host ids derived from the uids, copying each server's pair
        /// of flags onto the matching config entry.
        /// </summary>
        private void LoadHmrData(XAServerConfiguration[] config, ulong[] uids)
        {
            using (new TraceModelBase("LoadHmrData", Handler))
            {
                // Host ids stay in uid order, so index i still refers to config[i].
                IList<uint> hostIds = uids.Select(uid => (ImaUtil.GetHostIdFromUid(uid))).ToList();

                IList<bool> useFarmSettings, useHcaNotUseHdx;
                IList<int> results;
                IMAResult res = ImaInterop.ComSrv.GetServerHcaSettings(hostIds, false, out useFarmSettings, out useHcaNotUseHdx, out results);
                if (Handler.CheckImaError(res, LocalizedStrings.ErrorReadingServerConfiguration, "GetServerHcaSettings", uids))
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        res = new IMAResult(results[i]);
                        if (Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(config[i].ServerName), "GetServerHcaSettings", uids[i]))
                        {
                            // HmrEnabled is taken from the useHcaNotUseHdx list, and
                            // HmrUseFarmSettings from useFarmSettings.
                            config[i].HmrEnabled = useHcaNotUseHdx[i];
                            config[i].HmrUseFarmSettings = useFarmSettings[i];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads printer data for every uid and lets ServerConverter merge each successful entry
        /// into the matching configuration.
        /// </summary>
        private void LoadPrinterData(XAServerConfiguration[] config, ulong[] uids)
        {
            using (new TraceModelBase("LoadPrinterData", Handler))
            {
                ImaNetworkDcpsPrint[] data;
                IMAResult res = ImaInterop.Printer.GetPrinterServerData(uids, out data);
                if (Handler.CheckImaError(res, LocalizedStrings.ErrorReadingServerConfiguration, "GetPrinterServerData", uids))
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        ImaNetworkDcpsPrint d = data[i];
                        res = new IMAResult((int)d.Result);
                        if (Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(config[i].ServerName), "GetPrinterServerData", uids[i]))
                        {
                            ServerConverter.FillServerConfiguration(config[i], d);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as LoadPrinterData, for browser settings.
        /// </summary>
        private void LoadBrowserData(XAServerConfiguration[] config, ulong[] uids)
        {
            using (new TraceModelBase("LoadBrowserData", Handler))
            {
                DcpsBrowserSrvData[] data;
                IMAResult res = ImaInterop.Browser.GetBrowserServerData(uids, out data);
                if (Handler.CheckImaError(res, LocalizedStrings.ErrorReadingServerConfiguration, "GetBrowserServerData", uids))
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        DcpsBrowserSrvData d = data[i];
                        res = new IMAResult((int)d.Result);
                        if (Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(config[i].ServerName), "GetBrowserServerData", uids[i]))
                        {
                            ServerConverter.FillServerConfiguration(config[i], d);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds extended data, looked up by the names already held in the converted configurations,
        /// so only servers that passed the first load are queried.
        /// </summary>
        private void LoadExtData(XAServerConfiguration[] obrotroServers)
        {
            using (new TraceModelBase("LoadExtData", Handler))
            {
                string[] names = obrotroServers.Select(cs => cs.ServerName).ToArray();

                CpsServerDataExt[] data;
                IMAResult res = ImaInterop.MFSrv.GetServerDataByNameExt(names, out data);
                if (Handler.CheckImaError(res, LocalizedStrings.ErrorReadingServerConfiguration, "GetServerDataByNameExt", names))
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        CpsServerDataExt d = data[i];
                        res = new IMAResult((int)d.Result);
                        // The check only reports the error; whether the entry is applied is
                        // decided by res.IsError below.
                        Handler.CheckImaError(res, LocalizedStrings.CannotFindServerName(names[i]), "GetServerDataByNameExt", names[i]);

                        if (!res.IsError)
                        {
                            ServerConverter.FillServerConfiguration(obrotroServers[i], d);
                        }
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Writes the non-null fields of template to every named server. Success is marked per
        /// server with AddPassThruItem, and failures are reported through Handler.
        /// </summary>
        internal void SetServers(string[] servers, XAServerConfiguration template)
        {
            if (servers == null)
            {
                throw new ArgumentNullException("servers");
            }

            ulong[] uids = new ulong[servers.Length];

            for (int i = 0; i < uids.Length; i++)
            {
                // Resolves each name to its uid; a uid of 0 is treated below as unresolved and
                // excluded from the bulk HMR and reboot writes and from the browser and printer
                // writes.
                uids[i] = ServerConverter.GetServerUid(servers[i], this.Handler);
            }
            
            // Bulk HMR and reboot updates run once for all resolved servers before any per-server
            // XML write, so they do not depend on SetServerData succeeding.
            SetHmr(uids, template);
            SetReboot(uids, template);
            for (int i = 0; i < servers.Length; i++)
            {
                string s = servers[i];
                // Sends one XML document per server; only when it is accepted are browser and
                // printer settings applied and the server recorded as passed through.
                if (Handler.CheckImaError(ImaInterop.MFSrv.SetServerData(GetServerXml(s, template)),
                                          LocalizedStrings.ErrorWritingServer(s), "SetServerData", s) == true)
                {
                    ulong uid = uids[i];
                    if (uid != 0)
                    {
                        SetBrowser(uid, s, template);
                        SetPrinter(uid, s, template);
                    }
                    Handler.AddPassThruItem(s);
                }
            }            
        }

        /// <summary>
        /// Read-modify-write of reboot settings: current values are fetched for all resolved
        /// servers, the fields set in template are overwritten, and the lists are written back in
        /// one call.
        /// </summary>
        private void SetReboot(ulong[] uids, XAServerConfiguration template)
        {
            // With all four reboot fields null, nothing is read or written.
            if ((template.RestartsEnabled == null) && (template.RestartFrom == null) && (template.UtcOffset == null) && (template.RestartFrequency == null))
            {
                return;
            }

            // Zero uids are dropped, so settings[i] follows this filtered list, not the uids
            // array.
            List<ulong> servers = new List<ulong>(uids.Where(uid => (uid != 0)));
            RebootSettings[] settings;
            List<int> results;

            if (Handler.CheckImaError(ImaInterop.ComSrv.GetServerRebootSettings(servers, out settings, out results),
                LocalizedStrings.ErrorReadingFarmConfiguration, "GetServerRebootSettings", uids))
            {
                // Fields left null in template keep each server's current value, so servers may
                // still differ afterwards in those fields.
                for (int i = 0; i < results.Count; i++)
                {
                    if (template.RestartsEnabled != null)
                    {
                        settings[i].RebootOn = template.RestartsEnabled.Value;
                    }
                    if (template.UtcOffset != null)
                    {
                        settings[i].UtcOffset = template.UtcOffset.Value;
                    }
                    if (template.RestartFrom != null)
                    {
                        settings[i].ImaTicks = (ulong)template.RestartFrom.Value.ToFileTimeUtc();
                    }
                    if (template.RestartFrequency != null)
                    {
                        settings[i].RebootFreq = (uint)template.RestartFrequency.Value;
                    }
                }

                // Only the overall result of the write is checked; the per-server results it
                // returns are not examined.
                results = null;
                Handler.CheckImaError(ImaInterop.ComSrv.SetServerRebootSettings(servers, settings, out results),
                    LocalizedStrings.ErrorWritingServerConfiguration, "SetServerRebootSettings", uids);
            }
        }

        /// <summary>
        /// Same read-modify-write pattern as SetReboot, applied to the two HMR flags keyed by host
        /// id.
        /// </summary>
        private void SetHmr(ulong[] uids, XAServerConfiguration template)
        {
            if ((template.HmrUseFarmSettings == null) && (template.HmrEnabled == null))
            {
                return;
            }

            // Host ids come only from nonzero uids, in their original order.
            IList<uint> hostIds = uids.Where(uid => (uid != 0)).Select(uid => (ImaUtil.GetHostIdFromUid(uid))).ToList();

            IList<bool> useFarmSettings,  useHcaNotUseHdx;
            IList<int> results;

            if (Handler.CheckImaError(ImaInterop.ComSrv.GetServerHcaSettings(hostIds, false, out useFarmSettings, out useHcaNotUseHdx, out results), LocalizedStrings.ErrorReadingServerConfiguration,
                "GetServerHcaSettings", uids))
            {
                for (int i = 0; i < results.Count; i++)
                {
                    if (template.HmrEnabled != null)
                    {
                        // HmrEnabled is written into the useHcaNotUseHdx list, matching how
                        // LoadHmrData reads it.
                        useHcaNotUseHdx[i] = template.HmrEnabled.Value;
                    }
                    if (template.HmrUseFarmSettings != null)
                    {
                        useFarmSettings[i] = template.HmrUseFarmSettings.Value;
                    }
                }

                results = null;
                Handler.CheckImaError(ImaInterop.ComSrv.SetServerHcaSettings(hostIds, useFarmSettings, useHcaNotUseHdx, out results),
                    LocalizedStrings.ErrorWritingServerConfiguration, "SetServerHcaSettings", uids);
            }
        }

        /// <summary>
        /// Sets printing bandwidth for one server when template specifies it, sending a one-element
        /// array keyed by uid.
        /// </summary>
        private void SetPrinter(ulong uid, string server, XAServerConfiguration template)
         {
             if (template.PrinterBandwidth == null)
             {
                 return;
             }

             PrinterBandwidth[] pb = new PrinterBandwidth[] { new PrinterBandwidth() { ServerUid = uid, Bandwidth = (uint)template.PrinterBandwidth.Value } };
             Handler.CheckImaError(ImaInterop.Printer.SetPrintingBandwidth(pb), LocalizedStrings.ErrorWritingServer(server), "SetPrintingBandwidth", server);
         }
         
         /// <summary>
         /// Updates browser flags for one server, reading the current settings first so that
         /// DisableIpx, DisableNetBios and any flag left null in template are written back
         /// unchanged.
         /// </summary>
         private void SetBrowser(ulong uid, string server, XAServerConfiguration template)
         {
             if ((template.BrowserUdpListener == null) && (template.BrowserRespondToClientBroadcasts == null))
             {
                 return;
             }

             DcpsBrowserSrvData[] data;
             if (!Handler.CheckImaError(ImaInterop.Browser.GetBrowserServerData(new ulong[] { uid }, out data),
                         LocalizedStrings.ErrorWritingServer(server), "GetBrowserServerData", server))
             {
                 // If the read fails, no write is attempted.
                 return;
             }

             if (template.BrowserUdpListener != null)
             {
                 // The flag is inverted, so BrowserUdpListener = true stores DisableTcp = false.
                 data[0].DisableTcp = !template.BrowserUdpListener.Value;
             }

             if (template.BrowserRespondToClientBroadcasts != null)
             {
                 data[0].RespondToBroadcasts = template.BrowserRespondToClientBroadcasts.Value;
             }

             Handler.CheckImaError(ImaInterop.Browser.SetServerSetting(uid, data[0].DisableTcp, data[0].DisableIpx, data[0].DisableNetBios, data[0].RespondToBroadcasts),
                                         LocalizedStrings.ErrorWritingServer(server), "SetServerSetting", server);
         }
        /// <summary>
        /// Each AddChange overload adds an element only for a non-null value, so the XML carries
        /// just the properties the template sets. This one writes a bool as 1 or 0.
        /// </summary>
        private static void AddChange(List<XElement> changeList, bool? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, ToImaBool(val)));
            }
        }

        /// <summary>
        /// Writes the number as element text; callers convert int-like nullables to long? so this
        /// overload is chosen.
        /// </summary>
        private static void AddChange(List<XElement> changeList, long? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, val));
            }
        }

        private static void AddChange(List<XElement> changeList, string val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, val));
            }
        }

        /// <summary>
        /// Stores the enum's numeric value minus one; an enum value of 3 is sent as 2.
        /// </summary>
        private static void AddChange(List<XElement> changeList, CompressionLevel? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, ((int)val - 1)));
            }
        }

        /// <summary>
        /// Writes the CpuManagementLevel value unchanged, while AddChange2 below writes the same
        /// value minus one.
        /// </summary>
        private static void AddChange(List<XElement> changeList, CpuManagementLevel? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, ((int)val)));
            }
        }

        /// <summary>
        /// Used for EnableCPUManagement from the same CpuManagementLevel property; an enum value of
        /// 1 sends CpuManagementLevel 1 and EnableCPUManagement 0.
        /// </summary>
        private static void AddChange2(List<XElement> changeList, CpuManagementLevel? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, ((int)val - 1)));
            }
        }
        /// <summary>
        /// Reduces the bias to a flag: ColorDepth is sent as 1, and any other value as 0.
        /// </summary>
        private static void AddChange(List<XElement> changeList, DegradationBias? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, (val.Value == DegradationBias.ColorDepth)?1:0));
            }
        }

        /// <summary>
        /// Like the compression level, the option's numeric value is shifted down by one before it
        /// is sent.
        /// </summary>
        private static void AddChange(List<XElement> changeList, FlashAccelerationOption? val, string prop)
        {
            if (val != null)
            {
                changeList.Add(new XElement(prop, ((int)val) - 1));
            }
        }
         
        /// <summary>
        /// Builds the child elements of one Server node: ServerName always comes first, and each
        /// later element appears only when its template property is non-null, in the order of these
        /// calls.
        /// </summary>
        private static XElement[] GetServerChanges(string name, XAServerConfiguration server)
        {
            var changeList = new List<XElement>();
            changeList.Add(new XElement("ServerName", name));
            AddChange(changeList, server.AcrEnabled, "EnableACR");
            AddChange(changeList, server.AcrLogReconnections, "LogACRAttempts");
            AddChange(changeList, server.AcrUseFarmSettings, "UseFarmACRSetting");
            AddChange(changeList, server.BrowserAccelerationCompressionEnabled, "BACompressJPEG");
            AddChange(changeList, server.BrowserAccelerationCompressionLevel, "BACompressionLevel");
            AddChange(changeList, server.BrowserAccelerationEnabled, "EnableBrowserAcceleration");
            AddChange(changeList, server.BrowserAccelerationUseFarmSettings, "UseFarmSSBASetting");
            AddChange(changeList, server.BrowserAccelerationVariableImageCompression, "BAAdaptiveCompression");
            AddChange(changeList, server.ContentRedirectionEnabled, "EnableContentRedirection");
            AddChange(changeList, server.ContentRedirectionUseFarmSettings, "UseFarmContentRedirectionSetting");
            AddChange(changeList, server.CpuManagementLevel, "CpuManagementLevel");
            AddChange2(changeList, server.CpuManagementLevel, "EnableCPUManagement");
            AddChange(changeList, server.CpuUseFarmSettings, "UseFarmCPUManagementSetting");
            AddChange(changeList, server.DisplayCacheImageForSmoothScrolling, "AlternateCachingMethod");
            AddChange(changeList, server.DisplayDegradationBias, "DegradationBias");
            AddChange(changeList, server.DisplayDiscardQueuedImages, "NoRedundantGraphics");
            if (server.DisplayMaximumGraphicsMemory != null)
            {
                // The value is multiplied by 1024 before the cast; for example, 32 becomes 32768
                // in ICAVideoBufferSize.
                AddChange(changeList, (long)(server.DisplayMaximumGraphicsMemory.Value*1024), "ICAVideoBufferSize");
            }
            AddChange(changeList, server.DisplayNotifyUser, "NotifyDegradation");
            AddChange(changeList, server.DisplayUseFarmSettings, "UseFarmICADisplaySettings");
            AddChange(changeList, server.FlashAccelerationEnabled, "EnableFlashAcceleration");
            AddChange(changeList, server.FlashAccelerationOption, "FAOptimizationLevel");
            AddChange(changeList, server.FlashAccelerationUseFarmSettings, "UseFarmSSFASetting");
            AddChange(changeList, server.KeepAliveEnabled, "EnableICAKeepAlive");
            // The ternary turns the nullable into long? so the long overload handles it, with null
            // still producing no element.
            AddChange(changeList, server.KeepAliveTimeout == null ? (long?)null : server.KeepAliveTimeout.GetValueOrDefault(), "ICAKeepAliveTimeout");
            AddChange(changeList, server.KeepAliveUseFarmSettings, "UseFarmICAKeepAliveSetting");
            AddChange(changeList, server.MemoryOptimizationEnabled, "EnableMemOpt");
            AddChange(changeList, server.MemoryUseFarmSettings, "UseFarmMemOptSetting");
            AddChange(changeList, server.MultimediaAccelerationCustomBuffer == null ? (long?)null : server.MultimediaAccelerationCustomBuffer.GetValueOrDefault(), "MABufferSize");
            AddChange(changeList, server.MultimediaAccelerationDefaultBuffer, "MAUseDefaultBufferSize");
            AddChange(changeList, server.MultimediaAccelerationEnabled, "EnableMultimediaAcceleration");
            AddChange(changeList, server.MultimediaAccelerationUseFarmSettings, "UseFarmSSMASetting");
            AddChange(changeList, server.RemoteConsoleEnabled, "EnableRemoteConsoleConnections");
            AddChange(changeList, server.RemoteConsoleUseFarmSettings, "UseFarmRemoteConsoleConnectionsSetting");
            AddChange(changeList, server.VirtualIPEnabled, "EnableVIP");
            AddChange(changeList, server.VirtualIPLoggingEnabled, "EnableVIPLogging");
            AddChange(changeList, server.VirtualIPLoopbackEnabled, "EnableVLoopback");
            AddChange(changeList, server.VirtualIPUseFarmLoggingSettings, "UseFarmVIPLoggingSetting");
            AddChange(changeList, server.XmlServiceTrustRequests, "TrustXMLRequests");
            AddChange(changeList, server.LicenseServerName, "LicenseServerName");
            AddChange(changeList, server.LicenseServerPortNumber == null ? (long?)null : server.LicenseServerPortNumber.GetValueOrDefault(), "LicenseServerPort");
            AddChange(changeList, server.LicenseServerUseFarmSettings, "UseFarmLicenseServerSetting");
            AddChange(changeList, server.SnmpDisconnectEnabled, "EnableSNMPDiscTrap");
            AddChange(changeList, server.SnmpLimitEnabled, "EnableSNMPThresholdReachedTrap");
            AddChange(changeList, server.SnmpLimitPerServer == null ? (long?)null : server.SnmpLimitPerServer.GetValueOrDefault(), "SNMPSessionThreshold");
            AddChange(changeList, server.SnmpLogOffEnabled, "EnableSNMPLogOffTrap");
            AddChange(changeList, server.SnmpLogOnEnabled, "EnableSNMPLogOnTrap");
            AddChange(changeList, server.SnmpUseFarmSettings, "UseFarmSNMPSetting");
            AddChange(changeList, server.ShadowLoggingEnabled, "EnableShadowLogging");
            AddChange(changeList, server.XmlServicePortNumber == null ? (long?)null : server.XmlServicePortNumber.GetValueOrDefault(), "XmlPortNumber");
            AddChange(changeList, server.SnmpEnabled, "EnableSNMPAgent");
            return changeList.ToArray<XElement>();
        }

        /// <summary>
        /// Callers pass only non-null values, because val.Value throws on null.
        /// </summary>
        private static int ToImaBool(bool? val)
        {
            return val.Value ? 1 : 0;
        }

        /// <summary>
        /// Wraps the changes as Servers/Server/... and returns the text passed to SetServerData,
        /// for example a Servers element holding one Server with a ServerName child followed by the
        /// set properties.
        /// </summary>
        private static string GetServerXml(string server, XAServerConfiguration template)
        {
            XElement xml = new XElement("Servers", 
                new XElement("Server", 
                    GetServerChanges(server, template)));
            return xml.ToString();
        }
    }
}
