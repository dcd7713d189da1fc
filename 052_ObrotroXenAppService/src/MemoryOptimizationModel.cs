/*
 * Reports how much memory optimization saves per process on each named server. For each server it
 * looks up the server uid, derives the host id from it, fetches a savings string and parses that
 * string into records. A server that fails either call has its error recorded and is skipped, and
 * a null server array throws.
 */
using System;
using System.Collections.Generic;

using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    internal class MemoryOptimizationModel : TraceModel<XAMemoryOptimizationInfo>
    {
        public MemoryOptimizationModel(string msg)
            : base(msg)
        { }

        public GetMemoryOptimizationResults GetMemoryOptimizationResults
        {
            get
            { return new GetMemoryOptimizationResults { MemoryOptimizations = Items, ErrorItems = Handler.Errors }; }
        }

        internal void GetMemoryOptimizations(string[] servers)
        {
            if (servers == null) throw new ArgumentNullException("servers");
            foreach (var server in servers)
            {
                ulong uid;
                if (!Handler.CheckImaError(Interop.ImaInterop.ComSrv.GetServerUid(
                    server, 12, out uid),
                    LocalizedStrings.CannotFindServerName(server), "GetServerUid", server)) continue;

                string savings;
                if (!Handler.CheckImaError(Interop.ImaInterop.MFSrv.MemoryOptSaving(
                    new HostId(ImaUtil.GetHostIdFromUid(uid)), out savings),
                    LocalizedStrings.ErrorGettingMemorySavings(server), "MemoryOptSaving", server)) continue;

                AddRange(ToMemoryOptimizations(server, savings));
            }
        }

        private IEnumerable<XAMemoryOptimizationInfo> ToMemoryOptimizations(string server, string savings)
        {
            // Entries are separated by '$' and each has the form process@amount. For example,
            // "a.exe@120$b.exe@0" yields one record, a.exe with SavingsKB 120; b.exe is dropped
            // because its amount is zero.
            var strs = savings.Split(new char[] { '$' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var str in strs)
            {
                var arr = str.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                // An entry that does not split into exactly a name and an amount is skipped
                // silently.
                if (arr.Length != 2) continue;

                // Convert.ToInt32 throws on an amount that is not numeric, and nothing in this
                // method catches the exception.
                var amt = Convert.ToInt32(arr[1]);
                if (amt == 0) continue;

                yield return new XAMemoryOptimizationInfo
                {
                    ServerName = server,
                    ProcessName = arr[0],
                    SavingsKB = amt
                };
            }
        }
    }
}
