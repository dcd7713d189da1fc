/*
 * Lists the MSI hotfixes installed on each named server. Each server's uid comes from
 * ServerConverter, the server's offline property record is read for that uid, and one
 * XAServerHotfix is added for every hotfix entry in it. Errors are recorded on Handler, and
 * GetServerHotfixResults returns them with the hotfixes.
 */
using System;

using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class ServerHotfixModel : TraceModel<XAServerHotfix>
    {
        public ServerHotfixModel(string msg)
            : base(msg)
        { }

        public GetServerHotfixResults GetServerHotfixResults 
        { get { return new GetServerHotfixResults { Hotfixes = Items, ErrorItems = Handler.Errors }; } }

        internal void GetServerHotfixByServer(string[] servers)
        {
            foreach (var server in servers)
            {
                // A server that cannot be resolved is skipped, and the servers
                // after it are still read.
                ulong uid = ServerConverter.GetServerUid(server, Handler);
                if (uid == 0)
                    continue;

                ImaServerProperty4 hotfixes;
                // A failed property read stops processing of all remaining servers.
                if (!Handler.CheckImaError(
                    Interop.ImaInterop.MFSrv.GetServerPropertyOffline4(uid, 0, out hotfixes),
                    LocalizedStrings.ErrorReadingCountersForServer(server), "GetServerPropertyOffline4", server))
                    break;

                // Every hotfix of the server is added, and the results carry the server name to
                // tell servers apart.
                foreach (var h in hotfixes.Msi30HotFixes)
                {
                    Add(ToXAServerHotfix(server, h));
                }
            }
        }

        /// <summary>
        /// Copies one hotfix record field by field, adding the server name it was read from.
        /// </summary>
        private static XAServerHotfix ToXAServerHotfix(string server, ImaMsi30HotFix hotfix)
        {
            return new XAServerHotfix
            {
                ServerName = server,
                HotfixName = hotfix.Name,
                HotfixType = hotfix.Classification,
                HotfixesReplaced = hotfix.Replaces,
                InstalledBy = hotfix.InstalledBy,
                InstalledOn = ImaUtil.JavaTimeToUniversalTime(hotfix.InstalledOn, true),
                LanguageId = hotfix.ProductLanguage,
                TargetProduct = hotfix.ProductName,
                MoreInformationAt = hotfix.MoreInfo,
                Valid = Convert.ToBoolean(hotfix.Valid)
            };
        }
    }
}
