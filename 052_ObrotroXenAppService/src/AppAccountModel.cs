/*
 * Adds or removes a set of account names on the user tables of stored applications. SetAppAccounts
 * converts the accounts to name strings once, then for each application name reads its current
 * record, picks a writer by application type, merges the names into that record's user list and
 * writes it back. The add flag given to the constructor, read back as IsAddCmdlet, decides whether
 * names are added or removed. Apps whose write succeeds are recorded as pass-through items on the
 * shared Handler, and failures are reported through Handler as a false result rather than thrown.
 */
using System;
using System.Collections.Generic;
using Obrotro.XenApp.Commands;
using Obrotro.IMA;
using Obrotro.IMA.Interop;

namespace Obrotro.XenApp.Service
{
    internal class AppAccountModel : TraceModelBase
    {
        public AppAccountModel(string msg, bool isAddCmdlet) : base(msg, isAddCmdlet)
        {
        }

        internal void SetAppAccounts(
            string[] apps,
            XAAccount[] accounts,
            bool force)
        {
            if (apps == null) throw new ArgumentNullException("apps");
            if (accounts == null) throw new ArgumentNullException("accounts");

            // The converted names are shared by every application below, so conversion happens
            // once per call rather than once per app.
            var inputStringNames = AccountConverter.ToAccountDNArray(accounts, Handler);

            // we don't want to create any user table, also let the call pass in this case, since we still need to time
            // check name arguments
            if(null == inputStringNames || inputStringNames.Length == 0) return;

            foreach (var app in apps)
            {                
                // Only apps whose read and write both succeed are passed through; a false result
                // just skips that app and the loop carries on with the next.
                if (SetAppAccount(app, inputStringNames, force))
                    Handler.AddPassThruItem(app);
            }            
        }

        // setting new data directly through app API
        private bool SetAppAccount(
            string name,
            string[] dns,
            bool force)
        {
            // get current app data            
            var appCommon = AppConverter.GetCommonApp(name, Handler);
            // An application that cannot be read gets no write and is not passed through.
            if (null == appCommon) return false;

            ulong uid = appCommon.App.ApplicationId;
            var appType = AppConverter.ToAppType(appCommon.App);
            var protocol = AppConverter.GetAppProtocolByType(appType);

            // now write updated app
            switch (appType)
            {
                case ApplicationType.ServerInstalled:
                case ApplicationType.ServerDesktop:
                    // Server-installed apps and server desktops share one writer.
                    return WriteServerInstalledApp(name, uid, protocol, force, dns);

                case ApplicationType.Content:
                    return WriteContentApp(name, uid, force, dns);

                case ApplicationType.StreamedToClient:
                    return WriteStreamedApp(name, uid, protocol, dns);

                case ApplicationType.StreamedToServer:
                case ApplicationType.StreamedToClientOrInstalled:
                case ApplicationType.StreamedToClientOrStreamedToServer:
                    // Three streamed variants share the writer that goes through the same write
                    // call as server-installed apps.
                    return WriteStreamedOrInstalledApp(name, uid, protocol, force, dns);
            }
            
            // Any application type not matched above reaches this line and is reported as an error
            // for that app name.
            Handler.AddError(LocalizedStrings.InvalidOperationForAppType, "SetAppAccount", IMAResult.Failure, name);

            return false;
        }


        private bool WriteStreamedOrInstalledApp(string name, ulong uid, string protocol, bool force, string[] users)
        {
            ulong iUidApp;
            string outInfo;

            MFAppDetailsV6 strmDetails;
            if (!AppConverter.ToMFApp(null, uid, false, this, out strmDetails))
                return false;

            strmDetails.App5.UserTable.Users = UpdateUsers(strmDetails.App5.UserTable.Users, users);

            // The same write call as WriteServerInstalledApp, except its fourth argument is false
            // here rather than true; force is inverted into the second argument.
            return Handler.CheckImaError(ImaInterop.MFApp.WriteApplicationV7(uid, !force, protocol, false, strmDetails, out iUidApp, out outInfo), LocalizedStrings.ErrorWritingApp(name), "MFApp.WriteApplicationV7", name);
        }

        private bool WriteStreamedApp(string name, ulong uid, string protocol, string[] users)
        {

            ulong iUidApp;
            string outInfo;

            ImaCommonAppDetailsV1 appDet;
            RadeApplication radeApp;

            // convert local info from task and local into AppComDetails
            if (!AppConverter.ToRadeApplication((AppTaskParams)null, uid, protocol, false, out appDet, out radeApp, Handler)) return false;
            appDet.App.Users = UpdateUsers(appDet.App.Users, users);

            // Unlike the other writers, this write takes no force argument, so force has no effect
            // on this app type.
            return Handler.CheckImaError(ImaInterop.RadeApp.WriteApplicationV1(appDet, radeApp, uid, false, out iUidApp, out outInfo),
                LocalizedStrings.ErrorWritingApp(name), "RadeApp.WriteApplicationV1", name);
        }

        private bool WriteContentApp(string name, ulong uid, bool force, string[] users)
        {
            ulong iUidApp;
            string outInfo;

            ImaContentDataObject4 content;
            if (!AppConverter.ToContentApp(null, uid, false, Handler, out content))
                return false;

            content.Content3.UserTable.Users = UpdateUsers(content.Content3.UserTable.Users, users);
            return Handler.CheckImaError(ImaInterop.Content.WriteApplication4(uid, !force, content, out iUidApp, out outInfo), LocalizedStrings.ErrorWritingApp(name), "Content.WriteApplication4", name);
        }

        private bool WriteServerInstalledApp(string name, ulong uid, string protocol, bool force, string[] users)
        {
            ulong iUidApp;
            string outInfo;

            MFAppDetailsV6 serverApp;
            if(!AppConverter.ToMFApp(null, uid, false, this, out serverApp)) return false;   
            serverApp.App5.UserTable.Users = UpdateUsers(serverApp.App5.UserTable.Users, users); 

            return Handler.CheckImaError(ImaInterop.MFApp.WriteApplicationV7(uid, !force, protocol, true, serverApp, out iUidApp, out outInfo),
                LocalizedStrings.ErrorWritingApp(name), "MFApp.WriteApplicationV7", name);


        }

        static void AddUser(List<string> userList, string[] updates)
        {
            // Names already in the list are skipped, so duplicates are never added. Example: list
            // [a, b] with updates [b, c, c] becomes [a, b, c].
            foreach (var user in updates)
            {
                if (!userList.Contains(user))
                    userList.Add(user);
            }
        }

        static void RemoveUser(List<string> userList, string[] updates)
        {
            foreach (var user in updates)
            {
                // List.Remove drops only the first matching entry, so a name listed twice in the
                // stored table keeps one copy after one removal.
                if (userList.Contains(user))
                    userList.Remove(user);
            }
        }
        private string[] UpdateUsers(string[] users, string[] updates)
        {
            // The stored array is copied into a new list; a null users array makes the List
            // constructor throw.
            var userList = new List<string>(users);
            if (this.IsAddCmdlet)
            {
                AddUser(userList, updates);
            }
            else
            {
                RemoveUser(userList, updates);
            }
            // A new array is returned, which each writer assigns back onto its record before
            // writing.
            return userList.ToArray();
        }
    }
}
