/*
 * Translates application settings between the XAApplication model used by the commands and IMA
 * records for installed or desktop, streamed and content applications. Reading runs through
 * SetCommonApp, which derives ApplicationType from the protocol list, and then SetMFApp or
 * SetRadeApp, whose type-specific fields are gated on that type. Writing runs through ToMFApp,
 * ToRadeApplication and ToContentApp. These start from defaults when the uid is 0 or from the
 * stored record, overlay only non-null template properties, and return false when a lookup fails,
 * leaving details in the ErrorHandler. Most boolean settings are single bits of flag fields, and
 * helper pairs encode and decode the smaller values.
 */
using System;
using System.Management.Automation;
using Obrotro.IMA;
using Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Converts main API objects and properties to IMA equivalents.
    /// </summary>
    internal static class AppConverter
    {
        /// <summary>
        /// Folds every protocol code of the common record into one ApplicationType, starting from 0
        /// (no type). Content, desktop and streamed-to-desktop codes overwrite the result outright.
        /// The installed and streamed codes only combine with a prior StreamedToClient or fill an
        /// empty result, and otherwise leave it unchanged. Example: codes StreamedToDesktop then
        /// InstalledIca give StreamedToClient, then StreamedToClientOrInstalled. The same codes in
        /// the opposite order give ServerInstalled, then StreamedToClient, so the outcome depends
        /// on the order ParseAppProtocols returns them in.
        /// </summary>
        public static ApplicationType ToAppType(ImaCommonAppDetails imaApp)
        {
            uint[] protocols = ImaCommonAppDetails.ParseAppProtocols(imaApp);
            ApplicationType result = 0;

            foreach(uint p in protocols)
            {
                ProtocolTypes type = (ProtocolTypes)p;

                // Inside the foreach, break only leaves the switch and the loop moves on, so the
                // continue and break cases behave the same; IM ICA codes and unknown codes are
                // simply skipped.
                switch (type)
                {
                    case ProtocolTypes.AppTypeIMIca:
                        continue;
                    case ProtocolTypes.AppTypeContent:
                        result = ApplicationType.Content;
                        break;
                    case ProtocolTypes.AppTypeDesktopIca:
                        result = ApplicationType.ServerDesktop;
                        break;
                    // Example: StreamedToClient becomes StreamedToClientOrInstalled and an empty
                    // result becomes ServerInstalled; Content, ServerDesktop or any combined type
                    // is kept as it is.
                    case ProtocolTypes.AppTypeInstalledIca:
                        if (result == ApplicationType.StreamedToClient)
                        {
                            result = ApplicationType.StreamedToClientOrInstalled;
                            break;
                        }
                        else if (result == 0)
                        {
                            result = ApplicationType.ServerInstalled;
                            break;
                        }
                        continue;
                    case ProtocolTypes.AppTypeStreamedToDesktop:
                        result = ApplicationType.StreamedToClient;
                        break;
                    // Example: StreamedToClient becomes StreamedToClientOrStreamedToServer and an
                    // empty result becomes StreamedToServer; any other earlier type is kept.
                    case ProtocolTypes.AppTypeStreamedIca:
                        if (result == ApplicationType.StreamedToClient)
                        {
                            result = ApplicationType.StreamedToClientOrStreamedToServer;
                        }
                        else if (result == 0)
                        {
                            result = ApplicationType.StreamedToServer;
                        }
                        break;
                    default:
                        continue;
                }
            }

            return result;
        }

        // Caching

        public static byte ToImaCachingOption(StreamedAppCachingOption option)
        {
            // Encodes the caching option as the IMA byte: PreLaunch gives 1, AtLaunch gives 2, and
            // any other value gives 0. ToStreamedAppCachingOption reverses only 1 and 2.
            switch (option)
            {
            case StreamedAppCachingOption.PreLaunch:
                return 1;
            case StreamedAppCachingOption.AtLaunch:
                return 2;
            default:
                return 0;
            }
        }

        /// <summary>
        /// Decodes the IMA caching byte. 0, and any byte other than 1 or 2, gives null, so the
        /// property reads as unset rather than as a default option.
        /// </summary>
        public static StreamedAppCachingOption? ToStreamedAppCachingOption(byte imaOption)
        {
            switch (imaOption)
            {
            case 1: return StreamedAppCachingOption.PreLaunch;
            case 2: return StreamedAppCachingOption.AtLaunch;
            default: return null;
            }
        }

        // Common apps
        public static void SetCommonApp(XAApplication app, Obrotro.IMA.ImaCommonAppDetails commonApp)
        {
            // The type is assigned first because the ContentAddress and PreLaunch steps below read
            // it. SetMFApp and SetRadeApp read it too, so this method must run before them on the
            // same XAApplication.
            app.ApplicationType = ToAppType(commonApp);
            app.ApplicationId = ImaUtil.ToUidString(commonApp.CommonAppUid);
            app.DisplayName = commonApp.FriendlyName;
            app.Description = commonApp.Description;
            app.BrowserName = commonApp.BrowserName;
            // PNAttributes mask 1 marks a disabled application, so Enabled is true when that bit
            // is clear; the To* converters write the inverse back.
            app.Enabled = (commonApp.PNAttributes & 1u) == 0;
            // ContentAddress is only copied for content applications, so other types keep whatever
            // value the object already had.
            if (app.ApplicationType == ApplicationType.Content)
            {
                app.ContentAddress = commonApp.ContentPath;
            }
            app.AnonymousConnectionsAllowed = (commonApp.PNAttributes & 32u) != 0;
            app.ClientFolder = commonApp.Folder;
            // DesktopIntegrate mask 1 is the Start menu flag and mask 2 the desktop flag, the same
            // bits the To* converters set.
            app.AddToClientStartMenu = (commonApp.DesktopIntegrate & 1) != 0;
            app.StartMenuFolder = commonApp.StartMenuLocation;
            app.AddToClientDesktop = (commonApp.DesktopIntegrate & 2) != 0;
            
            // Expands the access flag byte into three nullable booleans; the session condition
            // list itself is copied as it is.
            LoadAccessConditionOptions(app, commonApp.AccessSettings);
            app.AccessSessionConditions = commonApp.AccessConditions;
            app.HideWhenDisabled = (commonApp.PublishingSettings & 8u) != 0;
            
            // PreLaunch (PublishingSettings mask 32) is only read back for server-installed
            // applications.
            if(app.ApplicationType == ApplicationType.ServerInstalled)
            {
                app.PreLaunch = (commonApp.PublishingSettings & 32u) != 0;
            }
            
            // Mask 16 is stored inverted: when it is set, the load-balancing application check is
            // off.
            app.LoadBalancingApplicationCheckEnabled = (commonApp.PublishingSettings & 16u) == 0;
        }

        /// <summary>
        /// Decodes the AccessSettings byte into three booleans and always assigns all three, which
        /// SetAccessConditionOptions relies on. The value 8 is handled on its own and gives false
        /// for each. Otherwise mask 1 gives other connections, mask 4 gives session conditions, and
        /// either mask 2 or mask 4 gives gateway connections. Example: 5 gives gateway true,
        /// session conditions true and other true; 2 gives gateway true, session conditions false
        /// and other false.
        /// </summary>
        private static void LoadAccessConditionOptions(XAApplication app, byte flags)
        {
            // None of these conditions are enabled? Then allow all
            if (flags == 8)
            {
                app.ConnectionsThroughAccessGatewayAllowed = false;
                app.AccessSessionConditionsEnabled = false;
                app.OtherConnectionsAllowed = false;
            }
            else
            {
                app.ConnectionsThroughAccessGatewayAllowed = (flags & 6) != 0;
                app.AccessSessionConditionsEnabled = (flags & 4) != 0;
                app.OtherConnectionsAllowed = (flags & 1) != 0;
            }
        }

        /// <summary>
        /// Merges the template's nullable access options into an existing AccessSettings byte and
        /// returns the new byte. With all three options null, the byte comes back unchanged, so
        /// updates that don't touch access keep the stored value. Otherwise the stored byte is
        /// decoded into a scratch XAApplication, non-null template values replace its fields, and
        /// the result is re-encoded. Neither gateway nor other connections allowed gives 8.
        /// Otherwise the byte gets the mask 4 or mask 2 bit chosen by session conditions (only with
        /// gateway access), plus mask 1 for other connections.
        /// </summary>
        private static byte SetAccessConditionOptions(XAApplication app, byte flags)
        {
            if (app.OtherConnectionsAllowed == null && app.AccessSessionConditionsEnabled == null && app.ConnectionsThroughAccessGatewayAllowed == null)
            {
                return flags;
            }

            // LoadAccessConditionOptions leaves all three scratch values non-null, and only
            // non-null template values overwrite them, so the bool casts below cannot meet null.
            XAApplication update = new XAApplication();
            LoadAccessConditionOptions(update, flags);

            if (app.ConnectionsThroughAccessGatewayAllowed != null)
            {
                update.ConnectionsThroughAccessGatewayAllowed = app.ConnectionsThroughAccessGatewayAllowed;
            }
            if (app.AccessSessionConditionsEnabled != null)
            {
                update.AccessSessionConditionsEnabled = app.AccessSessionConditionsEnabled;
            }
            if (app.OtherConnectionsAllowed != null)
            {
                update.OtherConnectionsAllowed = app.OtherConnectionsAllowed;
            }

            // Example: stored byte 8 with only OtherConnectionsAllowed = true. The scratch holds
            // gateway false and other true, so this test fails. The byte is then reset to 0 below,
            // and mask 1 is passed to SetFlag with true.
            if (update.ConnectionsThroughAccessGatewayAllowed != true && update.OtherConnectionsAllowed != true)
            {
                // Allow all
                flags = 8;
            }
            else
            {
                // Without gateway access the byte restarts from 0, dropping any earlier gateway
                // and session bits as well as the 8 marker.
                if (update.ConnectionsThroughAccessGatewayAllowed != true)
                {
                    flags = 0;
                }
                else
                {
                    // With gateway access, exactly one of mask 4 (session conditions on) or mask 2
                    // (off) is requested. This matches LoadAccessConditionOptions, which reads
                    // either mask as gateway access.
                    flags = MiscConverter.SetFlag(flags, (bool)update.AccessSessionConditionsEnabled, 4u);
                    flags = MiscConverter.SetFlag(flags, !((bool)update.AccessSessionConditionsEnabled), 2u);
                }
                // Applied in both branches, so the other-connections bit always reflects the
                // merged value.
                flags = MiscConverter.SetFlag(flags, (bool)update.OtherConnectionsAllowed, 1u);
            }

            return flags;
        }

        // MFApps
        public static void SetMFApp(XAApplication app, MFAppDetailsV5 mfApp)
        {
            // Reads the ApplicationType set earlier by SetCommonApp; the command line and working
            // directory are only filled for the two installed types.
            if (app.ApplicationType == ApplicationType.ServerInstalled || app.ApplicationType == ApplicationType.StreamedToClientOrInstalled)
            {
                app.CommandLineExecutable = mfApp.DefaultInitialProgram;
                app.WorkingDirectory = mfApp.DefaultWorkDirectory;
            }

            // MaxAppInstanceLimit is unsigned and is cast straight to int; ToMFApp casts it back
            // to uint on write.
            app.InstanceLimit = (int)mfApp.MaxAppInstanceLimit;
            app.MultipleInstancesPerUserAllowed = mfApp.IsMultipleInstance;
            app.CpuPriorityLevel = MiscConverter.ToThreadPriorityLevel(mfApp.QosPriorityLevel);
            app.AudioType = MiscConverter.ToSoundType(mfApp.DefaultSoundType);
            app.AudioRequired = (mfApp.PNAttributes & 2u) != 0;
            app.SslConnectionEnabled = mfApp.EnableSslConnections;
            app.EncryptionLevel = MiscConverter.ToEncryptionLevel(mfApp.DefaultEncryptionLevel);
            app.EncryptionRequired = (mfApp.PNAttributes & 8u) != 0;
            // AsyncPrint is the inverse of WaitOnPrinterCreation, both here and where ToMFApp
            // writes it back.
            app.WaitOnPrinterCreation = !mfApp.AsyncPrint;
            // ToWindowType returns null for window type codes it doesn't know, which leaves
            // WindowType unset.
            app.WindowType = ToWindowType(mfApp.DefaultWindowType, mfApp.DefaultWindowScale, mfApp.DefaultWindowWidth, mfApp.DefaultWindowHeight);
            app.ColorDepth = ToColorDepth(mfApp.DefaultWindowColor);

            app.TitleBarHidden = (mfApp.MFAttributes & 2u) != 0;
            app.MaximizedOnStartup = (mfApp.MFAttributes & 1u) != 0;
            app.SequenceNumber = (int)mfApp.SequenceNumber;
        }

        /// <summary>
        /// Copies the streamed-package settings, parsing each FileServerPreference string into an
        /// AlternateProfile with ToAlternateProfile. Offline access, caching and least-privilege
        /// settings are only read for the three types that stream to the client, so SetCommonApp
        /// must have set ApplicationType first.
        /// </summary>
        public static void SetRadeApp(XAApplication app, RadeApplication radeApp)
        {
            app.ProfileLocation = radeApp.RadePrimaryPackageAddress;
            app.ProfileProgramName = radeApp.ApplicationToLaunchFromPackage;
            app.ProfileProgramArguments = radeApp.CommandLineParameters;
            app.AlternateProfiles = radeApp.FileServerPreference.Select(prof => AppConverter.ToAlternateProfile(prof)).ToArray();

            if (app.ApplicationType == ApplicationType.StreamedToClient ||
                app.ApplicationType == ApplicationType.StreamedToClientOrInstalled ||
                app.ApplicationType == ApplicationType.StreamedToClientOrStreamedToServer)
            {
                app.OfflineAccessAllowed = radeApp.Offline;
                // A caching byte other than 1 or 2 gives null here.
                app.CachingOption = ToStreamedAppCachingOption(radeApp.CachingOption);
                app.RunAsLeastPrivilegedUser = ToRunAsLeastPrivilegedUser(radeApp.LuaSettings);
            }
        }

        /// <summary>
        /// Builds the MF record to write from the command input. A uid of 0 starts a new record
        /// from defaults (1024x768 window, 32-bit color, normal CPU priority). Any other uid reads
        /// the stored record, so template properties left null keep their stored values and are
        /// never written. Returns true with mfApp ready. Returns false as soon as a read, folder,
        /// account or server lookup fails, with the reason in the model's ErrorHandler.
        /// </summary>
        public static bool ToMFApp(AppTaskParams input, ulong uid, bool force, TraceModelBase model, out MFAppDetailsV6 mfApp)
        {
            ErrorHandler handler = model.Handler;
            XAApplication app = null;
            if (input != null)
            {
                app = input.AppTemplate;
            }

            // This instance is only kept for new records; ReadApplicationV7 replaces it through
            // its out parameter.
            mfApp = new MFAppDetailsV6();
            IMAResult r;

            if (uid == 0)
            {
                // Defaults for creating a new application
                mfApp.SetDefaults();
                // Going through SetImaWindowType gives window type code 3, with width, height and
                // scale cleared.
                SetImaWindowType("1024x768", mfApp);
                mfApp.App5.DefaultWindowColor = ToImaWindowColor(ColorDepth.Colors32Bit);
                mfApp.App5.QosPriorityLevel = MiscConverter.ToImaQosPriorityLevel(CpuPriorityLevel.Normal);
            }
            else
            {
                // Get from existing
                r = ImaInterop.MFApp.ReadApplicationV7(uid, false, out mfApp);
                if (!handler.CheckImaError(r, LocalizedStrings.CannotFindAppUid(ImaUtil.ToUidString(uid)), "ToMfApp", uid))
                {
                    return false;
                }
            }

            // With no template there is nothing to overlay, so the defaults or the stored record
            // are returned as they are. Past this point input is non-null, since app is only set
            // from input.AppTemplate, and the input.Accounts and similar reads below rely on that.
            if (app == null)
            {
                return true;
            }

            if (app.BrowserName != null)
            {
                mfApp.App5.BrowserName = app.BrowserName;
            }

            if (app.FolderPath != null)
            {
                mfApp.App5.CommonAppFolder = FolderConverter.GetAppFolderUid(app.FolderPath, force, handler);
                // GetAppFolderUid yields 0 when the folder can't be resolved, and 0 is treated as
                // failure.
                if(mfApp.App5.CommonAppFolder == 0)
                {
                    return false;
                }
            }

            if (app.CommandLineExecutable != null)
            {
                mfApp.App5.DefaultInitialProgram = app.CommandLineExecutable;
            }
            if (app.WorkingDirectory != null)
            {
                mfApp.App5.DefaultWorkDirectory = app.WorkingDirectory;
            }
            // ToMFAppDetailsUserTable returns null unless every account resolved, so one unknown
            // account fails the whole conversion.
            if (input.Accounts != null)
            {
                mfApp.App5.UserTable = ToMFAppDetailsUserTable(input.Accounts, handler);
                if(mfApp.App5.UserTable == null)
                {
                    return false;
                }
            }

            // Passing false for partialAllowed makes any error raised while resolving server or
            // worker group names fail the conversion. A wildcard in ServerNames is replaced on
            // input by the names it matched.
            if (input.ServerNames != null || input.WorkerGroupNames != null)
            {
                mfApp.App5.ServerTable = ToMFAppDetailsServerTable(input.ServerNames, input.WorkerGroupNames, false, model, input);
                if (mfApp.App5.ServerTable == null)
                {
                    return false;
                }
            }

            if (app.DisplayName != null)
            {
                mfApp.App5.FriendlyName = app.DisplayName;
            }

            if (app.ClientFolder != null)
            {
                mfApp.App5.Folder = app.ClientFolder;
            }

            if (app.Description != null)
            {
                mfApp.App5.Description = app.Description;
            }

            if (input.IconStream != null)
            {
                SetIconStream(input.IconStream.IconData, mfApp);
            }

            if (app.ApplicationType != null)
            {
                // The desktop bit (PNAttributes mask 16) is only ever set here; for other types
                // the existing bit is left untouched.
                if (app.ApplicationType == ApplicationType.ServerDesktop)
                {
                    mfApp.App5.PNAttributes = MiscConverter.SetFlag(mfApp.App5.PNAttributes, true, 16u);
                }
            }
            // Enabled is stored inverted: mask 1 set means disabled.
            if (app.Enabled != null)
            {
                mfApp.App5.PNAttributes = MiscConverter.SetFlag(mfApp.App5.PNAttributes, !(bool)app.Enabled, 1u);
            }
            if (app.HideWhenDisabled != null)
            {
                mfApp.App5.PublishingSettings = MiscConverter.SetFlag(mfApp.App5.PublishingSettings, (bool)app.HideWhenDisabled, 8u);
            }
            if (app.PreLaunch != null)
            {
                mfApp.App5.PublishingSettings = MiscConverter.SetFlag(mfApp.App5.PublishingSettings, (bool)app.PreLaunch, 32u);
            }
            if (app.LoadBalancingApplicationCheckEnabled != null)
            {
                // Stored inverted, matching SetCommonApp: mask 16 set means the load-balancing
                // check is disabled.
                mfApp.App5.PublishingSettings = MiscConverter.SetFlag(mfApp.App5.PublishingSettings, !(bool)app.LoadBalancingApplicationCheckEnabled, 16u);
            }
            if (app.AnonymousConnectionsAllowed != null)
            {
                mfApp.App5.PNAttributes = MiscConverter.SetFlag(mfApp.App5.PNAttributes, (bool)app.AnonymousConnectionsAllowed, 32u);
            }
            if (app.AudioRequired != null)
            {
                mfApp.App5.PNAttributes = MiscConverter.SetFlag(mfApp.App5.PNAttributes, (bool)app.AudioRequired, 2u);
            }
            if (app.EncryptionRequired != null)
            {
                mfApp.App5.PNAttributes = MiscConverter.SetFlag(mfApp.App5.PNAttributes, (bool)app.EncryptionRequired, 8u);
            }
            if (app.TitleBarHidden != null)
            {
                mfApp.App5.MFAttributes = MiscConverter.SetFlag(mfApp.App5.MFAttributes, (bool)app.TitleBarHidden, 2u);
            }
            if (app.MaximizedOnStartup != null)
            {
                mfApp.App5.MFAttributes = MiscConverter.SetFlag(mfApp.App5.MFAttributes, (bool)app.MaximizedOnStartup, 1u);
            }
            // SetImaWindowType resets height, width and scale before choosing the code, so a
            // previous custom size does not survive.
            if (app.WindowType != null)
            {
                SetImaWindowType(app.WindowType, mfApp);
            }
            if (app.ColorDepth != null)
            {
                mfApp.App5.DefaultWindowColor = ToImaWindowColor((ColorDepth)app.ColorDepth);
            }
            if (app.AudioType != null)
            {
                mfApp.App5.DefaultSoundType = MiscConverter.ToImaSoundType(app.AudioType.Value);
            }
            if (app.EncryptionLevel != null)
            {
                mfApp.App5.DefaultEncryptionLevel = MiscConverter.ToImaEncryptionLevel(app.EncryptionLevel.Value);
            }
            if (app.AddToClientStartMenu != null)
            {
                mfApp.App5.DesktopIntegrate = MiscConverter.SetFlag(mfApp.App5.DesktopIntegrate, (bool)app.AddToClientStartMenu, 1u);
            }
            if (app.AddToClientDesktop != null)
            {
                mfApp.App5.DesktopIntegrate = MiscConverter.SetFlag(mfApp.App5.DesktopIntegrate, (bool)app.AddToClientDesktop, 2u);
            }
            if (app.CpuPriorityLevel != null)
            {
                mfApp.App5.QosPriorityLevel = MiscConverter.ToImaQosPriorityLevel(app.CpuPriorityLevel.Value);
            }
            if (app.InstanceLimit != null)
            {
                mfApp.App5.MaxAppInstanceLimit = (uint)app.InstanceLimit.Value;
            }
            if (app.StartMenuFolder != null)
            {
                mfApp.App5.StartMenuLocation = app.StartMenuFolder;
            }
            if (app.SslConnectionEnabled != null)
            {
                mfApp.App5.EnableSslConnections = (bool)app.SslConnectionEnabled;
            }
            if (app.WaitOnPrinterCreation != null)
            {
                mfApp.App5.AsyncPrint = !(bool)app.WaitOnPrinterCreation;
            }

            // Always runs, but SetAccessConditionOptions returns the stored byte when none of the
            // three access options was given.
            mfApp.App5.AccessSettings = SetAccessConditionOptions(app, mfApp.App5.AccessSettings);
            if (app.AccessSessionConditions != null)
            {
                mfApp.App5.AccessConditions = app.AccessSessionConditions;
            }
            if(app.MultipleInstancesPerUserAllowed != null)
            {
                mfApp.App5.IsMultipleInstance = app.MultipleInstancesPerUserAllowed.Value;
            }
            return true;
        }

        /// <summary>
        /// Convert Account DNs to a MFAppDetailsUserTable (used for app creation).
        /// </summary>
        public static MFAppDetailsUserTable ToMFAppDetailsUserTable(XAAccount[] obrotroAccounts, ErrorHandler handler)
        {
            MFAppDetailsUserTable result = new MFAppDetailsUserTable();
            // A null account list is not an error: it gives an empty user table, and null stays
            // reserved for failure.
            if (obrotroAccounts == null)
            {
                result.Users = new string[0];
                return result;
            }

            // A null DN array, or one whose length differs from the account count, makes the
            // method return null, which callers treat as failure.
            result.Users = AccountConverter.ToAccountDNArray(obrotroAccounts, handler);
            // Has to find all of the accounts
            if (result.Users == null || result.Users.Length != obrotroAccounts.Length)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Convert to a MFAppDetailsServerTable (used for app creation).
        /// </summary>
        public static MFAppServerConfig[] ToMFAppServerConfig(string[] servers, string[] workers, ErrorHandler handler)
        {
            // Builds one config entry per resolved server uid and per resolved worker group uid,
            // servers first, with both kinds stored in ServerUid. Names that resolve to 0 are
            // skipped without failing. With both lists null the result is an empty array.
            if (servers == null && workers == null)
            {
                return new MFAppServerConfig[0];
            }
            List<MFAppServerConfig> result = new List<MFAppServerConfig>();

            if (servers != null)
            {
                foreach (string server in servers)
                {
                    // Server names are upper-cased with the invariant culture before the lookup.
                    ulong uid = ServerConverter.GetServerUid(server.ToUpperInvariant(), handler);
                    if (uid != 0)
                    {
                        result.Add(new MFAppServerConfig() { ServerUid = uid });
                    }
                }
            }

            if (workers != null)
            {
                foreach (string worker in workers)
                {
                    ulong uid = WorkerGroupConverter.ResolveWorkerGroupUid(worker, handler);
                    if (uid != 0)
                    {
                        result.Add(new MFAppServerConfig() { ServerUid = uid });
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Resolves server and worker group names, which may include wildcards, into a server
        /// table. Returns null when both lists are null. Also returns null when partialAllowed is
        /// false and resolving either list added errors to the handler. The error count taken at
        /// the start is the baseline, so errors already present before the call don't count. The
        /// matched names are then passed on to ToMFAppServerConfig.
        /// </summary>
        internal static MFAppDetailsServerTable ToMFAppDetailsServerTable(string[] servers, string[] workers, bool partialAllowed, TraceModelBase model, AppTaskParams input)
        {
            if (servers == null && workers == null)
            {
                return null;
            }

            int errorsBefore = model.Handler.Errors.Count();
            MFAppDetailsServerTable result = new MFAppDetailsServerTable();

            if (servers != null)
            {
                IEnumerable<XAServer> foundServers = ServerModel.GetServersByInputName(servers, true, model);
                if (!partialAllowed && model.Handler.Errors.Count() > errorsBefore)
                {
                    return null;
                }
                servers = foundServers.Select(srv => srv.ServerName).ToArray();
                // When the input named servers by wildcard, input.ServerNames is replaced with the
                // matched names, so later readers of input.ServerNames see real server names.
                if (input != null && CommandsService.IsWildcard(input.ServerNames))
                {
                    input.ServerNames = servers;
                }
            }

            if (workers != null)
            {
                IEnumerable<XAWorkerGroup> foundGroups = WorkerGroupModel.GetWorkerGroupsByInputName(workers, model);
                if (!partialAllowed && model.Handler.Errors.Count() > errorsBefore)
                {
                    return null;
                }
                workers = foundGroups.Select(wrk => wrk.WorkerGroupName).ToArray();
            }

            // Entries whose uid resolves to 0 are dropped in ToMFAppServerConfig rather than
            // failing here.
            result.Servers = ToMFAppServerConfig(servers, workers, model.Handler);
            return result;
        }

        /// <summary>
        /// Fills in defaults for a new MF application. If no icon was supplied, the icon is taken
        /// from the command line executable; if no folder path was given, the record goes in the
        /// root folder. The icon is read from the first named server, or from this machine when no
        /// servers or only a wildcard were given. A null icon falls back to SetIconStream's type
        /// default, which reads flags already in mfApp.
        /// </summary>
        public static void SetDefaultsForNewApp(AppTaskParams input, MFAppDetailsV6 mfApp, ErrorHandler handler)
        {
            using (ProfileTracer trace = new ProfileTracer("SetDefaultsForNewApp", handler))
            {
                XAApplication app = null;
                if (input != null)
                {
                    app = input.AppTemplate;
                }


                if (input.IconStream == null)
                {
                    string server = input.ServerNames == null || input.ServerNames.Length == 0 || CommandsService.IsWildcard(input.ServerNames) ?
                        System.Environment.MachineName : // Does not necessarily translates to the running netname of the machine. Both NetBIOS name and DNS hostname work though.
                        input.ServerNames[0];
                    // Any failure during the lookup yields null, which SetIconStream turns into a
                    // default icon.
                    byte[] stream = GetIconsByFileName(app.CommandLineExecutable, server);
                    SetIconStream(stream, mfApp);
                }

                if (app.FolderPath == null)
                {
                    ulong rootFolderUid;
                    IMAResult r = ImaInterop.ComApp.GetRootFolderId(out rootFolderUid);
                    // The result of CheckImaError is not acted on: a failed lookup is recorded in
                    // the handler and rootFolderUid is still assigned.
                    handler.CheckImaError(r, LocalizedStrings.CannotFindFolderUid(rootFolderUid), "");
                    mfApp.App5.CommonAppFolder = rootFolderUid;
                }
            }
        }
        
        /// <summary>
        /// Returns the first icon found for the executable on the given server. Returns null for a
        /// null or empty name, when nothing is found, or when the lookup throws. A fresh
        /// ErrorHandler is used, so lookup errors never reach the caller's handler.
        /// </summary>
        public static byte[] GetIconsByFileName(string fileName, string server)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return null;
            }
            byte[] stream = null;
            try
            {
                stream = IconConverter.GetIconStreamByFileName(fileName, server, new ErrorHandler()).FirstOrDefault();
            }
            catch{}
            return stream;
        }

        /// <summary>
        /// Content variant: with no icon supplied, the content default icon is set, and with no
        /// folder path the record is placed in the root folder.
        /// </summary>
        public static void SetDefaultsForNewApp(AppTaskParams input, ImaContentDataObject4 contentApp, ErrorHandler handler)
        {
            using (ProfileTracer trace = new ProfileTracer("SetDefaultsForNewApp", handler))
            {
                XAApplication app = input.AppTemplate;

                if (input.IconStream == null)
                {
                    SetIconStream(null, contentApp);
                }

                if (app.FolderPath == null)
                {
                    ulong rootFolderUid;
                    IMAResult r = ImaInterop.ComApp.GetRootFolderId(out rootFolderUid);
                    handler.CheckImaError(r, LocalizedStrings.ErrorReadingRootFolder, "");
                    contentApp.Content3.FolderUid = rootFolderUid;
                }
            }
        }

        /// <summary>
        /// Streamed variant. When a profile location is given and either the program name or the
        /// icon is missing, the package profile is loaded to fill them in. The first program in the
        /// profile becomes the program name. The matching program's first icon, or else its default
        /// icon, becomes the icon. A failed load is traced and reported as an error unless Force is
        /// set, and processing continues with no profile. comApp and mfApp may each be null and are
        /// then skipped.
        /// </summary>
        public static void SetDefaultsForNewApp(AppTaskParams input, ImaCommonAppDetailsV1 comApp, 
            RadeApplication radeApp, MFAppDetailsV6 mfApp, ErrorHandler handler)
        {
            using (ProfileTracer trace = new ProfileTracer("SetDefaultsForNewApp", handler))
            {
                XAApplication app = input.AppTemplate;

                // If Rade with profile, try to read from package
                if (app.ProfileLocation != null)
                {
                    if (app.ProfileProgramName == null || input.IconStream == null)
                    {
                        RadeProfile profile = null;
                        try
                        {
                            profile = ImaInterop.RadeProfileServices.LoadProfile(app.ProfileLocation);
                        }
                        catch (Exception e)
                        {
                            LocalTrace.TraceError(e.Message);
                            // With Force the load failure is only traced; a program name that is
                            // still missing is caught by the check further down.
                            if (!input.Force)
                            {
                                handler.AddError(LocalizedStrings.ErrorReadingProfile(app.ProfileLocation) + ": " + e.Message,
                                    "SetDefaultsForNewApp.LoadProfile", IMAResult.Failure, app.ProfileLocation);
                            }
                        }

                        byte[] stream = null;
                        if (profile != null && profile.Apps.Count > 0)
                        {
                            // Get the first if needed
                            if (app.ProfileProgramName == null)
                            {
                                // The name goes into both the template and radeApp, so the icon
                                // match below and later readers agree.
                                app.ProfileProgramName = radeApp.ApplicationToLaunchFromPackage = profile.Apps[0].Name;
                            }

                            // Get the icon
                            foreach (RadeProfileApp profApp in profile.Apps)
                            {
                                // The match reads radeApp.ApplicationToLaunchFromPackage. A
                                // program name supplied by the user therefore only finds its icon
                                // if radeApp already holds it, as ToRadeApplication copies it
                                // there. If several programs share the name, the last match wins.
                                if (profApp.Name == radeApp.ApplicationToLaunchFromPackage)
                                {
                                    // Icons is checked before DefaultIcon; an empty Icons list
                                    // gives null and falls back to DefaultIcon.
                                    stream = profApp.Icons.Select(ic => ic).FirstOrDefault();
                                    if (stream == null)
                                    {
                                        stream = profApp.DefaultIcon;
                                    }
                                }
                            }
                        }

                        // Use the retrieved icon if user did not supply one
                        if (input.IconStream == null)
                        {
                            // A null stream is allowed here; each SetIconStream overload then
                            // picks its own type default.
                            if (comApp != null)
                            {
                                SetIconStream(stream, comApp);
                            }
                            if (mfApp != null)
                            {
                                SetIconStream(stream, mfApp);
                            }
                        }

                        // Reached when the profile failed to load or listed no programs. The error
                        // is recorded, but the method carries on.
                        if (app.ProfileProgramName == null)
                        {
                            handler.AddError(LocalizedStrings.ErrorMustSpecifyProfileProgramName,
                                        "SetDefaultsForNewApp", IMAResult.Failure, app.ProfileLocation);
                        }
                    }
                }

                // The root folder is only applied to comApp; this variant does not touch the MF
                // record's folder.
                if (comApp != null)
                {
                    if (app.FolderPath == null)
                    {
                        ulong rootFolderUid;
                        IMAResult r = ImaInterop.ComApp.GetRootFolderId(out rootFolderUid);
                        handler.CheckImaError(r, LocalizedStrings.ErrorReadingRootFolder, "");
                        comApp.App.CommonAppFolder = rootFolderUid;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the common and streamed records for a streamed application, following the ToMFApp
        /// pattern. A uid of 0 gives defaults; otherwise both records are read together. Only
        /// non-null template values are written. Returns false when the read, folder or account
        /// lookup fails. The caller's protocol string is always written, even on update, and the
        /// streamed-only options are written whatever the application type.
        /// </summary>
        public static bool ToRadeApplication(AppTaskParams input, ulong uid, string protocol, bool force, out ImaCommonAppDetailsV1 comApp, out RadeApplication radeApp, ErrorHandler handler)
        {
            XAApplication app = null;
            if (input != null)
            {
                app = input.AppTemplate;
            }

            if (uid == 0)
            {
                comApp = new ImaCommonAppDetailsV1();
                comApp.SetDefaults();

                radeApp = new RadeApplication();
                radeApp.SetDefaults();
            }
            else
            {
                IMAResult r = ImaInterop.RadeApp.ReadApplicationV1(uid, false, out radeApp, out comApp);
                if (!handler.CheckImaError(r, LocalizedStrings.CannotFindAppUid(ImaUtil.ToUidString(uid)), "ToRadeApplication", uid))
                {
                    return false;
                }
            }

            // As in ToMFApp, returning here guarantees input is non-null below.
            if (app == null)
            {
                return true;
            }

            if (app.FolderPath != null)
            {
                comApp.App.CommonAppFolder = FolderConverter.GetAppFolderUid(app.FolderPath, force, handler);
                if (comApp.App.CommonAppFolder == 0)
                {
                    return false;
                }
            }

            if (app.BrowserName != null)
            {
                comApp.App.BrowserName = app.BrowserName;
            }

            if (app.DisplayName != null)
            {
                comApp.App.FriendlyName = app.DisplayName;
            }

            if (app.Description != null)
            {
                comApp.App.Description = app.Description;
            }

            if (input.IconStream != null)
            {
                SetIconStream(input.IconStream.IconData, comApp);
            }

            if (app.Enabled != null)
            {
                comApp.App.PNAttributes = MiscConverter.SetFlag(comApp.App.PNAttributes, !(bool)app.Enabled, 1u);
            }
            if (app.HideWhenDisabled != null)
            {
                comApp.App.PublishingSettings = MiscConverter.SetFlag(comApp.App.PublishingSettings, (bool)app.HideWhenDisabled, 8u);
            }
            if (app.LoadBalancingApplicationCheckEnabled != null)
            {
                comApp.App.PublishingSettings = MiscConverter.SetFlag(comApp.App.PublishingSettings, !(bool)app.LoadBalancingApplicationCheckEnabled, 16u);
            }
            if (app.AnonymousConnectionsAllowed != null)
            {
                comApp.App.PNAttributes = MiscConverter.SetFlag(comApp.App.PNAttributes, (bool)app.AnonymousConnectionsAllowed, 32u);
            }
            if (app.AudioRequired != null)
            {
                comApp.App.PNAttributes = MiscConverter.SetFlag(comApp.App.PNAttributes, (bool)app.AudioRequired, 2u);
            }
            if (app.EncryptionRequired != null)
            {
                comApp.App.PNAttributes = MiscConverter.SetFlag(comApp.App.PNAttributes, (bool)app.EncryptionRequired, 8u);
            }
            if (app.StartMenuFolder != null)
            {
                comApp.App.StartMenuLocation = app.StartMenuFolder;
            }

            comApp.App.AppProtocolType = protocol;

            // Account DNs go straight into Users here, unlike the MF and content records, which
            // use a user table. A null array, or a DN count different from the account count,
            // fails the conversion.
            if (input.Accounts != null)
            {
                comApp.App.Users = AccountConverter.ToAccountDNArray(input.Accounts, handler);
                if (comApp.App.Users == null || comApp.App.Users.Length != input.Accounts.Length)
                {
                    return false;
                }
            }
            if (app.ClientFolder != null)
            {
                comApp.App.Folder = app.ClientFolder;
            }
            if (app.AddToClientStartMenu != null)
            {
                comApp.App.DesktopIntegrate = MiscConverter.SetFlag(comApp.App.DesktopIntegrate, (bool)app.AddToClientStartMenu, 1u);
            }
            if (app.AddToClientDesktop != null)
            {
                comApp.App.DesktopIntegrate = MiscConverter.SetFlag(comApp.App.DesktopIntegrate, (bool)app.AddToClientDesktop, 2u);
            }

            // Same merge as for MF records; the byte stays unchanged when no access options are
            // given.
            comApp.App.AccessSettings = SetAccessConditionOptions(app, comApp.App.AccessSettings);
            if (app.AccessSessionConditions != null)
            {
                comApp.App.AccessConditions = app.AccessSessionConditions;
            }

            // The browser name is kept in both records so they stay in step.
            if (app.BrowserName != null)
            {
                radeApp.BrowserName = app.BrowserName;
            }
            if (app.ProfileLocation != null)
            {
                radeApp.RadePrimaryPackageAddress = app.ProfileLocation;
            }

            if (app.ProfileProgramName != null)
            {
                radeApp.ApplicationToLaunchFromPackage = app.ProfileProgramName;
            }

            if (app.ProfileProgramArguments != null)
            {
                radeApp.CommandLineParameters = app.ProfileProgramArguments;
            }

            // Each AlternateProfile is stored through its ToString; SetRadeApp parses these
            // strings back with ToAlternateProfile.
            if (app.AlternateProfiles != null)
            {
                radeApp.FileServerPreference = app.AlternateProfiles.Select(prof => prof.ToString()).ToArray();
            }
            if (app.OfflineAccessAllowed != null)
            {
                radeApp.Offline = (bool)app.OfflineAccessAllowed;
            }
            if (app.CachingOption != null)
            {
                radeApp.CachingOption = ToImaCachingOption((StreamedAppCachingOption)app.CachingOption);
            }
            if (app.RunAsLeastPrivilegedUser != null)
            {
                radeApp.LuaSettings = ToImaUserOption((bool)app.RunAsLeastPrivilegedUser);
            }
            return true;
        }

        /// <summary>
        /// Content-record counterpart of ToMFApp. A uid of 0 gives defaults; otherwise the stored
        /// record is read. Non-null template values are overlaid. Returns false on a failed read,
        /// folder or account lookup.
        /// </summary>
        public static bool ToContentApp(AppTaskParams input, ulong uid, bool force, ErrorHandler handler, out ImaContentDataObject4 contentApp)
        {
            XAApplication app = null;
            if (input != null)
            {
                app = input.AppTemplate;
            }

            // Created even for existing uids; ReadApplication4 replaces it through its out
            // parameter.
            contentApp = new ImaContentDataObject4();
            if (uid == 0)
            {
                contentApp.SetDefaults();
            }
            else
            {
                IMAResult r = ImaInterop.Content.ReadApplication4(uid, out contentApp);
                if (!handler.CheckImaError(r, LocalizedStrings.CannotFindAppUid(ImaUtil.ToUidString(uid)), "ToContentApp", app))
                {
                    return false;
                }
            }

            // Returning here guarantees input is non-null below.
            if (app == null)
            {
                return true;
            }

            if (app.BrowserName != null)
            {
                contentApp.Content3.BrowserName = app.BrowserName;
            }

            if (app.DisplayName != null)
            {
                contentApp.Content3.FriendlyName = app.DisplayName;
            }

            if (app.Description != null)
            {
                contentApp.Content3.Description = app.Description;
            }

            if (app.FolderPath != null)
            {
                contentApp.Content3.FolderUid = FolderConverter.GetAppFolderUid(app.FolderPath, force, handler);
                if (contentApp.Content3.FolderUid == 0)
                {
                    return false;
                }
            }

            if (app.ContentAddress != null)
            {
                contentApp.Content3.ContentPath = app.ContentAddress;
            }

            if (input.IconStream != null)
            {
                SetIconStream(input.IconStream.IconData, contentApp);
            }

            if (app.ClientFolder != null)
            {
                contentApp.Content3.Folder = app.ClientFolder;
            }

            if (input.Accounts != null)
            {
                contentApp.Content3.UserTable = ToMFAppDetailsUserTable(input.Accounts, handler);
                if (contentApp.Content3.UserTable == null)
                {
                    return false;
                }
            }
            if (app.Enabled != null)
            {
                contentApp.Content3.PNAttributes = MiscConverter.SetFlag(contentApp.Content3.PNAttributes, !(bool)app.Enabled, 1u);
            }
            if (app.HideWhenDisabled != null)
            {
                contentApp.Content3.PublishingSettings = MiscConverter.SetFlag(contentApp.Content3.PublishingSettings, (bool)app.HideWhenDisabled, 8u);
            }
            if (app.LoadBalancingApplicationCheckEnabled != null)
            {
                contentApp.Content3.PublishingSettings = MiscConverter.SetFlag(contentApp.Content3.PublishingSettings, !(bool)app.LoadBalancingApplicationCheckEnabled, 16u);
            }
            if (app.AnonymousConnectionsAllowed != null)
            {
                contentApp.Content3.PNAttributes = MiscConverter.SetFlag(contentApp.Content3.PNAttributes, (bool)app.AnonymousConnectionsAllowed, 32u);
            }
            if (app.AudioRequired != null)
            {
                contentApp.Content3.PNAttributes = MiscConverter.SetFlag(contentApp.Content3.PNAttributes, (bool)app.AudioRequired, 2u);
            }
            if (app.EncryptionRequired != null)
            {
                contentApp.Content3.PNAttributes = MiscConverter.SetFlag(contentApp.Content3.PNAttributes, (bool)app.EncryptionRequired, 8u);
            }
            if (app.AddToClientStartMenu != null)
            {
                contentApp.Content3.DesktopIntegrate = MiscConverter.SetFlag(contentApp.Content3.DesktopIntegrate, (bool)app.AddToClientStartMenu, 1u);
            }
            if (app.AddToClientDesktop != null)
            {
                contentApp.Content3.DesktopIntegrate = MiscConverter.SetFlag(contentApp.Content3.DesktopIntegrate, (bool)app.AddToClientDesktop, 2u);
            }
            if (app.StartMenuFolder != null)
            {
                contentApp.Content3.StartMenuLocation = app.StartMenuFolder;
            }

            // Same access merge as for the other record types.
            contentApp.Content3.AccessSettings = SetAccessConditionOptions(app, contentApp.Content3.AccessSettings);
            if (app.AccessSessionConditions != null)
            {
                contentApp.Content3.AccessConditions = app.AccessSessionConditions;
            }
            return true;
        }
        
        /// <summary>
        /// Builds the protocol string for a type. Server-installed, desktop and content map to "1",
        /// streamed-to-client to "2", and streamed-to-server to "4". The two combined types join
        /// two codes with the first of ImaUtil.ProtocolDelimiters, streamed-to-client first. Any
        /// other value, including 0, gives an empty string. The invariant culture keeps the digits
        /// unaffected by locale.
        /// </summary>
        public static string GetAppProtocolByType(ApplicationType type)
        {
            switch (type)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                case ApplicationType.Content:
                    return 1u.ToString(CultureInfo.InvariantCulture);

                case ApplicationType.StreamedToClient:
                    return 2u.ToString(CultureInfo.InvariantCulture);

                case ApplicationType.StreamedToClientOrInstalled:
                    return 2u.ToString(CultureInfo.InvariantCulture) +
                        ImaUtil.ProtocolDelimiters[0] + 1u.ToString(CultureInfo.InvariantCulture);

                case ApplicationType.StreamedToClientOrStreamedToServer:
                    return 2u.ToString(CultureInfo.InvariantCulture) +
                        ImaUtil.ProtocolDelimiters[0] + 4u.ToString(CultureInfo.InvariantCulture);

                case ApplicationType.StreamedToServer:
                    return 4u.ToString(CultureInfo.InvariantCulture);

                default:
                    return "";
            }
        }

        // Streamed App with alternate profile
        public static bool ToRadeApplication(XAApplication app, ulong radeAppId, ErrorHandler handler, out RadeApplication radeApp)
        {
            // Updates or creates a streamed-only record for an alternate profile. Id 0 gives
            // defaults; otherwise the stored record is read, then each non-null template value is
            // applied. app must be non-null, since it is read without a check. Returns false only
            // when the read fails.
            radeApp = new RadeApplication();
            if (radeAppId == 0)
            {
                radeApp.SetDefaults();
            }
            else
            {
                // Only the streamed record is read here; no common details are involved.
                IMAResult r = ImaInterop.RadeApp.ReadRadeOnlyApplication(radeAppId, false, out radeApp);
                if (!handler.CheckImaError(r, LocalizedStrings.CannotFindAppUid(ImaUtil.ToUidString(radeAppId)), "ToRadeApplication", app))
                {
                    return false;
                }
            }

            if (app.BrowserName != null)
            {
                radeApp.BrowserName = app.BrowserName;
            }

            if (app.ProfileLocation != null)
            {
                radeApp.RadePrimaryPackageAddress = app.ProfileLocation;
            }

            if (app.ProfileProgramName != null)
            {
                radeApp.ApplicationToLaunchFromPackage = app.ProfileProgramName;
            }

            if (app.ProfileProgramArguments != null)
            {
                radeApp.CommandLineParameters = app.ProfileProgramArguments;
            }

            if (app.AlternateProfiles != null)
            {
                radeApp.FileServerPreference = app.AlternateProfiles.Select(prof => prof.ToString()).ToArray();
            }
            if (app.OfflineAccessAllowed != null)
            {
                radeApp.Offline = (bool)app.OfflineAccessAllowed;
            }
            if (app.CachingOption != null)
            {
                radeApp.CachingOption = ToImaCachingOption((StreamedAppCachingOption)app.CachingOption);
            }
            if (app.RunAsLeastPrivilegedUser != null)
            {
                radeApp.LuaSettings = ToImaUserOption((bool)app.RunAsLeastPrivilegedUser);
            }
            return true;
        }

        /// <summary>
        /// If input contains a name, resolves it to an id.
        /// </summary>
        public static ulong ResolveAppUid(string browserName, ErrorHandler handler)
        {
            // Strings that CommandsService.IsId accepts are parsed directly, without checking that
            // the application exists; any other string is looked up as a browser name.
            if (CommandsService.IsId(browserName))
            {
                return ImaUtil.UidStringToUInt64(browserName);
            }

            // The uid is returned whatever CheckImaError reports, so a failed lookup still returns
            // the out value after the error is recorded.
            ulong uid;
            handler.CheckImaError(ImaInterop.ComApp.BrowserNameToApplicationIdV2(browserName, false, out uid), LocalizedStrings.CannotFindAppBrowserName(browserName),
                "BrowserNameToApplicationIdV2", browserName);
            return uid;
        }

        /// <summary>
        /// Resolves an UID to its browser name.
        /// </summary>
        public static string ResolveAppBrowserName(ulong appUid)
        {
            // Makes two lookups: application id to common app uid, then the common details. Any
            // error returns null without touching an ErrorHandler.
            ulong comAppUid;
            if(ImaInterop.ComApp.GetCommonAppUidByAppId(appUid, false, out comAppUid).IsError)
            {
                return null;
            }
            Obrotro.IMA.ImaCommonAppDetailsV1 appDetails;
            if (ImaInterop.ComApp.GetApplicationCommonDetailsV1(comAppUid, false, out appDetails).IsError)
            {
                return null;
            }
            return appDetails.App.BrowserName;
        }
        
        /// <summary>
        /// Loads common details by uid when the name is an id string, otherwise by browser name. On
        /// failure the error is recorded and null is returned.
        /// </summary>
        public static ImaCommonAppDetailsV1 GetCommonApp(string name, ErrorHandler handler)
        {
            ImaCommonAppDetailsV1 comApp = null;
            if (CommandsService.IsId(name))
            {
                ulong uid = ImaUtil.UidStringToUInt64(name);
                if (!handler.CheckImaError(ImaInterop.ComApp.GetApplicationCommonDetailsV1(uid, false, out comApp), LocalizedStrings.CannotFindAppUid(name),
                    "GetApplicationCommonDetailsV1", name))
                {
                    return null;
                }
            }
            else
            {
                if (!handler.CheckImaError(ImaInterop.ComApp.GetApplicationCommonDetailsByBrowserNameV1(name, false, out comApp), 
                    LocalizedStrings.CannotFindAppBrowserName(name), "GetApplicationCommonDetailsByBrowserNameV1", name))
                {
                    return null;
                }
            }

            return comApp;
        }

        /// <summary>
        /// true encodes as 1 and false as 0.
        /// </summary>
        public static byte ToImaUserOption(bool option)
        {
            if (option == true)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Only 1 reads as true, so an unknown byte decodes to false and is written back as 0
        /// through ToImaUserOption.
        /// </summary>
        public static bool ToRunAsLeastPrivilegedUser(byte option)
        {
            switch (option)
            {
            case 0: return false;
            case 1: return true;
            default: return false;
            }
        }

        /// <summary>
        /// Parses one FileServerPreference entry of the form range=location. Example: "R=P" gives
        /// IPRange "R" and ProfileLocation "P", while "P" gives location "P" and an empty range.
        /// With more than one '=' the split has three or more parts, so the first part becomes the
        /// location and the range is empty.
        /// </summary>
        public static AlternateProfile ToAlternateProfile(string str)
        {
            string[] split = str.Split('=');

            return new AlternateProfile()
            {
                ProfileLocation = split.Length == 2 ? split[1] : split[0],
                IPRange = split.Length == 2 ? split[0] : ""
            };
        }
        
        /// <summary>
        /// Splits a "WxH" string on 'x' or 'X' into width and height strings. Example: "800x600"
        /// gives "800" and "600". Null, percentages such as "75%", and anything that doesn't split
        /// into exactly two parts give "0" and "0", so callers always have two entries to parse.
        /// </summary>
        public static string[] ToWindowSizes(string windowType)
        {
            if (windowType != null)
            {
                string[] split = windowType.Split(new char[] { 'x', 'X' });
                if (split.Length == 2)
                {
                    return split;
                }
            }
            return new string[] { "0", "0" };
        }

        /// <summary>
        /// Encodes a window type string into the MF record. "100%" gives code 7, and another
        /// percentage gives code 6 with the scale. The five listed sizes get their own codes, and
        /// anything else becomes code 5 with explicit width and height. windowType must be
        /// non-null, since EndsWith is called on it. Example: "1366x768" gives code 5, width 1366
        /// and height 768; "abc" gives code 5 with 0 by 0.
        /// </summary>
        public static void SetImaWindowType(string windowType, MFAppDetailsV6 app)
        {
            // Cleared first so values from an earlier setting don't carry over into a code that
            // ignores them.
            app.App5.DefaultWindowHeight = 0;
            app.App5.DefaultWindowWidth = 0;
            app.App5.DefaultWindowScale = 0;

            if (windowType == "100%")
            {
                app.App5.DefaultWindowType = 7;
                return;
            }
            if (windowType.EndsWith("%", StringComparison.OrdinalIgnoreCase))
            {
                app.App5.DefaultWindowType = 6;
                // Example: "75%" gives scale 75. Convert.ToByte throws for scales that aren't
                // numbers or exceed 255, such as "300%".
                app.App5.DefaultWindowScale = Convert.ToByte(windowType.Substring(0, windowType.Length - 1), CultureInfo.InvariantCulture);
                return;
            }

            string[] split = ToWindowSizes(windowType);

            // Matches are exact strings. "1024X768" matches because the split accepts either case,
            // while "01024x768" falls through to code 5 with width 1024.
            if (split[0] == "640" && split[1] == "480")
            {
                app.App5.DefaultWindowType = 1;
                return;
            }
            if (split[0] == "800" && split[1] == "600")
            {
                app.App5.DefaultWindowType = 2;
                return;
            }
            if (split[0] == "1024" && split[1] == "768")
            {
                app.App5.DefaultWindowType = 3;
                return;
            }
            if (split[0] == "1280" && split[1] == "1024")
            {
                app.App5.DefaultWindowType = 4;
                return;
            }
            if (split[0] == "1600" && split[1] == "1200")
            {
                app.App5.DefaultWindowType = 9;
                return;
            }

            // Convert.ToUInt32 throws for parts that aren't unsigned numbers, such as "axb".
            app.App5.DefaultWindowType = 5;
            app.App5.DefaultWindowWidth = Convert.ToUInt32(split[0], CultureInfo.InvariantCulture);
            app.App5.DefaultWindowHeight = Convert.ToUInt32(split[1], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Decodes the window fields back into the string form SetImaWindowType accepts. Codes 5
        /// and 6 use width and height or the scale, the fixed codes return their size, and any
        /// other code returns null. Example: code 6 with scale 75 gives "75%".
        /// </summary>
        public static string ToWindowType(byte windowType, byte windowScale, uint width, uint height)
        {
            switch (windowType)
            {
            case 6:
                return ((windowScale).ToString(CultureInfo.InvariantCulture) + "%");
            case 5:
                return ((width).ToString(CultureInfo.InvariantCulture) + "x" + (height).ToString(CultureInfo.InvariantCulture));
            case 7:
                return "100%";
            case 1:
                return "640x480";
            case 2:
                return "800x600";
            case 3:
                return "1024x768";
            case 4:
                return "1280x1024";
            case 9:
                return "1600x1200";
            }
            return null;
        }

        /// <summary>
        /// 16-bit maps to 4 and 8-bit to 2; 32-bit and every other value map to 8.
        /// </summary>
        public static byte ToImaWindowColor(ColorDepth color)
        {
            switch (color)
            {
            case ColorDepth.Colors16Bit: return 4;
            case ColorDepth.Colors8Bit: return 2;
            case ColorDepth.Colors32Bit: return 8;
            default:
                return 8;
            }
        }

        /// <summary>
        /// Reverses ToImaWindowColor; a byte other than 2, 4 or 8 gives default(ColorDepth), the
        /// enum's zero value.
        /// </summary>
        public static ColorDepth ToColorDepth(byte imaColor)
        {
            switch (imaColor)
            {
            case 4: return ColorDepth.Colors16Bit;
            case 2: return ColorDepth.Colors8Bit;
            case 8: return ColorDepth.Colors32Bit;
            default: return default(ColorDepth);
            }
        }

        /// <summary>
        /// Returns an application's icon as .ico bytes. The common details are re-read by browser
        /// name, and the stored icon file is converted first. If that conversion throws, the PN
        /// icon of the passed record is converted instead. A failed read records an error and
        /// returns an empty array rather than null.
        /// </summary>
        public static byte[] GetIconStream(ImaCommonAppDetails imaApp, ErrorHandler handler)
        {
            ImaCommonAppDetailsV1 read;
            string message = LocalizedStrings.CannotFindAppBrowserName(imaApp.BrowserName);
            if (handler.CheckImaError(ImaInterop.ComApp.GetApplicationCommonDetailsByBrowserNameV1(imaApp.BrowserName, false, out read), message, "GetApplicationCommonDetailsByBrowserNameV1", imaApp))
            {
                try
                {
                    return ImaInterop.IconConverter.ToIco(read.IconFile);
                }
                catch (Exception e)
                {
                    LocalTrace.TraceError(e.Message);
                    // Try the pn icon instead
                }
                return ImaInterop.IconConverter.ToIco(ImaUtil.ToStream(imaApp.PNIcon));
            }
            return new byte[0];
        }

        /// <summary>
        /// Sets both icon forms of an MF record from one icon: the PN icon converted to the IMA
        /// structure, and the icon file with unsupported formats removed. A null icon is replaced
        /// by a built-in default chosen from flags already in the record. Pre-launch
        /// (PublishingSettings mask 32) wins; otherwise the desktop bit (PNAttributes mask 16)
        /// chooses between the desktop and installed icons. Those flags must be set before calling
        /// with null for the default to match them.
        /// </summary>
        public static void SetIconStream(byte[] icon, MFAppDetailsV6 mfApp)
        {
            if (icon == null)
            {
                ApplicationType type = (mfApp.App5.PNAttributes & 16u) != 0 ? ApplicationType.ServerDesktop : ApplicationType.ServerInstalled;
                if ((mfApp.App5.PublishingSettings & 32u) != 0)
                {
                    icon = IconConverter.GetPreLaunchIconStream();
                }
                else
                {
                    icon = IconConverter.GetTypeDefaultIconStream(type);
                }
            }

            mfApp.App5.PNIcon = ImaUtil.ToImaPNIconV1(ImaInterop.IconConverter.ToPNIconV1(icon));
            mfApp.IconFile = ImaInterop.IconConverter.RemoveUnsupportedFormats(icon);
        }

        /// <summary>
        /// Streamed records always fall back to the streamed-to-client default icon.
        /// </summary>
        public static void SetIconStream(byte[] icon, ImaCommonAppDetailsV1 comApp)
        {
            if (icon == null)
            {
                icon = IconConverter.GetTypeDefaultIconStream(ApplicationType.StreamedToClient);
            }

            comApp.App.PNIcon = ImaUtil.ToImaPNIconV1(ImaInterop.IconConverter.ToPNIconV1(icon));
            comApp.IconFile = ImaInterop.IconConverter.RemoveUnsupportedFormats(icon);
        }

        /// <summary>
        /// Content records fall back to the content default icon.
        /// </summary>
        public static void SetIconStream(byte[] icon, ImaContentDataObject4 contentApp)
        {
            if (icon == null)
            {
                icon = IconConverter.GetTypeDefaultIconStream(ApplicationType.Content);
            }

            contentApp.Content3.PNIcon = ImaUtil.ToImaPNIconV1(ImaInterop.IconConverter.ToPNIconV1(icon));
            contentApp.IconFile = ImaInterop.IconConverter.RemoveUnsupportedFormats(icon);
        }

        /// <summary>
        /// Extension method that builds ICA file settings from the command parameters. Audio, color
        /// and encryption default to 1 when not given. Server name, port and the three switches
        /// default to empty, 0 and false. AbsoluteWindowSize is true when the window type contains
        /// an 'x' in either case.
        /// </summary>
        public static MFAppIcaFile ToMFAppIcaFile(this GetIcaFileParams input)
        {
            MFAppIcaFile result = new MFAppIcaFile()
            {
                AbsoluteWindowSize = input.WindowType != null && input.WindowType.IndexOf("x", StringComparison.OrdinalIgnoreCase) >= 0,
                AudioLevel = input.SoundType == null ? (byte)1 : MiscConverter.ToImaSoundType((AudioType)input.SoundType),
                ColorDepth = input.ColorDepth == null ? (byte)1 : ToImaWindowColor((ColorDepth)input.ColorDepth),
                EncryptionLevel = input.EncryptionLevel == null ? (byte)1 : MiscConverter.ToImaEncryptionLevel((EncryptionLevel)input.EncryptionLevel),
                HttpServerName = input.HttpServerName ?? "",
                HttpServerPort = input.HttpServerPortNumber ?? 0,
                UseCompression = input.UseCompression ?? false,
                UseSeamless = input.UseSeamless ?? false,
                UseSsl = input.UseSsl ?? false
            };

            // Example: "800x600" gives width 800, height 600 and percent 0; "75%" gives 0 by 0 and
            // percent 75; null gives all zeros. A percentage above 255 or a non-number throws in
            // Convert.ToByte.
            string[] split = ToWindowSizes(input.WindowType);
            result.WindowHeight = Convert.ToUInt32(split[1], CultureInfo.InvariantCulture);
            result.WindowWidth = Convert.ToUInt32(split[0], CultureInfo.InvariantCulture);
            result.WindowPercent = input.WindowType != null && input.WindowType.EndsWith("%", StringComparison.OrdinalIgnoreCase) ?
                Convert.ToByte(input.WindowType.Substring(0, input.WindowType.Length - 1), CultureInfo.InvariantCulture) : (byte)0;
            return result;
        }

        /// <summary>
        /// Extensions treated as executable by HasExeExtension.
        /// </summary>
        private static string[] exeExtensions = new string[] { ".exe", ".com", ".bat", ".cmd" };

        /// <summary>
        /// True when the name ends with any listed extension, compared ignoring case under the
        /// current culture. "SETUP.EXE" and "run.Cmd" match; "app.exe.txt" does not. fileName must
        /// be non-null.
        /// </summary>
        public static bool HasExeExtension(this string fileName)
        {
            foreach (string extension in exeExtensions)
            {
                if (fileName.EndsWith(extension, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
