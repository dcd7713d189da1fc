using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Obrotro.Diagnostics;
using Obrotro.IMA;
using Interop = Obrotro.IMA.Interop;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Service
{
    /// <summary>
    /// Lists the printers mapped in sessions, addressed by server and session id, and keeps the
    /// session printers of policies: the printer list of the policy's body, one entry per printer,
    /// its name followed by its print server and the settings given, as "Name=value" separated by
    /// commas (which a printer name cannot hold).
    /// </summary>
    internal class SessionPrinterModel : TraceModel<XASessionPrinter>
    {
        public SessionPrinterModel(string msg)
            : base(msg)
        { }
        public GetSessionPrinterResults GetSessionPrinterResults
        { get { return new GetSessionPrinterResults { Printers = Items, ErrorItems = Handler.Errors }; } }

        internal void GetSessionPrintersByServer(string server, int id)
        {
            uint hostId = ServerConverter.ResolveHostId(server, Handler);
            if (hostId == 0) return;
            // The per-host session id is turned into a session guid, which the printer query takes
            // instead of the numeric id.
            string guid = SessionConverter.SessionIdToGuid(hostId, id, Handler);
            if (guid == null) return;

            SessionPrinterInfo[] ss;
            if (!Handler.CheckImaError(Interop.ImaInterop.Sessions.GetSessionPrinterInfo((HostId)hostId, guid, out ss),
                LocalizedStrings.ErrorGettingSessionPrinters, "GetSessionPrinterInfo", hostId)) return;

            foreach (var s in ss) Add(ToXASessionPrinter(s));
        }

        internal void GetSessionPrintersByObject(XASession[] sessions)
        {
            foreach (var s in sessions)
            {
                // Sessions without an id are only traced, not recorded as errors, so they do not
                // appear in ErrorItems.
                int id = -1;
                if (!s.SessionId.HasValue)
                    LocalTrace.TraceError("Failed to parse session Id");
                else
                {
                    id = s.SessionId ?? -1;
                    GetSessionPrintersByServer(s.ServerName, id);
                }
            }
        }

        private static XASessionPrinter ToXASessionPrinter(SessionPrinterInfo p)
        {
            return new XASessionPrinter
            {
                PrinterName = p.Name,
                DriverName = p.DriverName
            };
        }

        /// <summary>
        /// The properties of a policy's session printer that its entry keeps besides the name.
        /// </summary>
        private static readonly string[] PrinterSettings = { "ServerName", "ApplyCustomSettings", "PaperSize", "Width", "Height",
            "CopyCount", "Collated", "PrintQuality", "PaperOrientation", "ApplySettingsOnLogOn" };

        /// <summary>
        /// The session printers of the named policies (of all policies for none or a pattern) with
        /// the printer names or patterns given; an exact printer name that none of them has is an
        /// error.
        /// </summary>
        internal void GetPolicySessionPrinters(string[] policyNames, string[] printerNames)
        {
            var found = new List<XASessionPrinter>();
            foreach (var policy in ResolvePolicies(policyNames))
            {
                ImaPolicyBody5 body = ReadPolicyBody(policy.Key, policy.Value);
                List<XASessionPrinter> printers = body == null ? null : ToXASessionPrinters(body, policy.Value);
                if (printers != null)
                    found.AddRange(printers.Where(p => CommandsService.FilterStrings(printerNames, p.PrinterName)));
            }
            if (!CommandsService.IsWildcard(printerNames))
            {
                foreach (string name in printerNames.Where(n => !found.Any(p => String.Equals(p.PrinterName, n, StringComparison.OrdinalIgnoreCase))))
                    Handler.AddError(LocalizedStrings.CannotFindPrinter(name), "GetSessionPrinter", ImaUtil.ImaResultEntryNotFound, name);
            }
            AddRange(found);
        }

        /// <summary>
        /// Reads the printers given again from their policies (from every policy for a printer
        /// that names none).
        /// </summary>
        internal void GetPolicySessionPrintersByObject(XASessionPrinter[] printers)
        {
            foreach (var p in printers)
                GetPolicySessionPrinters(p.PolicyName == null ? null : new[] { p.PolicyName }, new[] { p.PrinterName });
        }

        /// <summary>
        /// Adds the printer to the policy's list; the same printer of the same print server is
        /// there only once.
        /// </summary>
        internal void AddPolicySessionPrinter(string policyName, XASessionPrinter printer)
        {
            ulong uid = PolicyConverter.ResolvePolicyUid(policyName, Handler);
            ImaPolicyBody5 body = uid == 0 ? null : ReadPolicyBody(uid, policyName);
            List<XASessionPrinter> printers = body == null ? null : ToXASessionPrinters(body, policyName);
            if (printers == null) return;
            if (printers.Any(p => IsSamePrinter(p, printer)))
            {
                Handler.AddError(LocalizedStrings.ErrorInvalidPrinter(printer.PrinterName), "AddSessionPrinter", IMAResult.InvalidArgument, printer.PrinterName);
                return;
            }
            printers.Add(printer);
            WritePolicyPrinters(uid, policyName, body, printers, new[] { printer.PrinterName });
        }

        /// <summary>
        /// Changes the settings of the policy's printer (found by name and print server) to those
        /// of the template that are set; the others keep their values.
        /// </summary>
        internal void SetPolicySessionPrinter(string policyName, XASessionPrinter template)
        {
            ulong uid = PolicyConverter.ResolvePolicyUid(policyName, Handler);
            ImaPolicyBody5 body = uid == 0 ? null : ReadPolicyBody(uid, policyName);
            List<XASessionPrinter> printers = body == null ? null : ToXASessionPrinters(body, policyName);
            if (printers == null) return;
            XASessionPrinter printer = printers.FirstOrDefault(p => IsSamePrinter(p, template));
            if (printer == null)
            {
                Handler.AddError(LocalizedStrings.CannotFindPrinter(template.PrinterName), "SetSessionPrinter", ImaUtil.ImaResultEntryNotFound, template.PrinterName);
                return;
            }
            foreach (string setting in PrinterSettings)
            {
                var property = typeof(XASessionPrinter).GetProperty(setting);
                object value = property.GetValue(template, null);
                if (value != null) property.SetValue(printer, value, null);
            }
            WritePolicyPrinters(uid, policyName, body, printers, new[] { printer.PrinterName });
        }

        /// <summary>
        /// Removes the printers from the policy given, or else each from its own policy.
        /// </summary>
        internal void RemovePolicySessionPrinters(string policyName, XASessionPrinter[] printers)
        {
            foreach (var group in printers.GroupBy(p => policyName ?? p.PolicyName, StringComparer.OrdinalIgnoreCase))
            {
                ulong uid = PolicyConverter.ResolvePolicyUid(group.Key, Handler);
                ImaPolicyBody5 body = uid == 0 ? null : ReadPolicyBody(uid, group.Key);
                List<XASessionPrinter> current = body == null ? null : ToXASessionPrinters(body, group.Key);
                if (current == null) continue;
                foreach (var missing in group.Where(p => !current.Any(c => IsSamePrinter(c, p))))
                    Handler.AddError(LocalizedStrings.CannotFindPrinter(missing.PrinterName), "RemoveSessionPrinter", ImaUtil.ImaResultEntryNotFound, missing.PrinterName);
                var removed = current.Where(c => group.Any(p => IsSamePrinter(c, p))).ToList();
                if (removed.Count > 0)
                    WritePolicyPrinters(uid, group.Key, body, current.Except(removed), removed.Select(p => p.PrinterName));
            }
        }

        /// <summary>
        /// The uids and names of the named policies, or of all policies matching the patterns.
        /// </summary>
        private IEnumerable<KeyValuePair<ulong, string>> ResolvePolicies(string[] names)
        {
            if (!CommandsService.IsWildcard(names))
            {
                foreach (string name in names)
                {
                    ulong uid = PolicyConverter.ResolvePolicyUid(name, Handler);
                    if (uid != 0) yield return new KeyValuePair<ulong, string>(uid, name);
                }
                yield break;
            }
            ImaPolicy[] policies;
            if (!Handler.CheckImaError(Interop.ImaInterop.Policy.EnumeratePolicies(false, out policies),
                LocalizedStrings.ErrorEnumeratingPolicies, "EnumeratePolicies", null)) yield break;
            foreach (ImaPolicy policy in policies.Where(p => CommandsService.FilterStrings(names, p.Name)))
                yield return new KeyValuePair<ulong, string>(policy.Uid, policy.Name);
        }

        private ImaPolicyBody5 ReadPolicyBody(ulong uid, string policyName)
        {
            ImaPolicyBody5 body;
            return Handler.CheckImaError(Interop.ImaInterop.Policy.GetPolicyObjectDetails4(uid, out body),
                LocalizedStrings.ErrorReadingPolicy(policyName), "GetPolicyObjectDetails4", policyName) ? body : null;
        }

        private void WritePolicyPrinters(ulong uid, string policyName, ImaPolicyBody5 body, IEnumerable<XASessionPrinter> printers, IEnumerable<string> passThru)
        {
            body.DefaultToMainClientPrinterPrinters = printers.Select(ToPrinterEntry).ToArray();
            if (Handler.CheckImaError(Interop.ImaInterop.Policy.SetPolicyObjectDetails4(uid, body),
                LocalizedStrings.ErrorWritingPolicy(policyName), "SetPolicyObjectDetails4", policyName))
                Handler.AddPassThruItems(passThru);
        }

        /// <summary>
        /// The printers of the policy's list; null when an entry cannot be read (the error is on
        /// the handler).
        /// </summary>
        private List<XASessionPrinter> ToXASessionPrinters(ImaPolicyBody5 body, string policyName)
        {
            var printers = new List<XASessionPrinter>();
            foreach (string entry in body.DefaultToMainClientPrinterPrinters ?? new string[0])
            {
                string[] fields = entry.Split(',');
                var printer = new XASessionPrinter { PrinterName = fields[0], PolicyName = policyName };
                try
                {
                    foreach (string field in fields.Skip(1))
                    {
                        string[] pair = field.Split(new[] { '=' }, 2);
                        if (pair.Length != 2 || !PrinterSettings.Contains(pair[0])) throw new FormatException();
                        var property = typeof(XASessionPrinter).GetProperty(pair[0]);
                        Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                        property.SetValue(printer, type.IsEnum ? Enum.Parse(type, pair[1]) : Convert.ChangeType(pair[1], type, CultureInfo.InvariantCulture), null);
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    Handler.AddError(LocalizedStrings.ErrorInvalidPrinter(entry), "GetPolicyObjectDetails4", IMAResult.InvalidArgument, policyName);
                    return null;
                }
                printers.Add(printer);
            }
            return printers;
        }

        private static string ToPrinterEntry(XASessionPrinter printer)
        {
            var fields = new List<string> { printer.PrinterName };
            foreach (string setting in PrinterSettings)
            {
                object value = typeof(XASessionPrinter).GetProperty(setting).GetValue(printer, null);
                if (value != null) fields.Add(setting + "=" + Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            return String.Join(",", fields.ToArray());
        }

        private static bool IsSamePrinter(XASessionPrinter a, XASessionPrinter b)
        {
            return String.Equals(a.PrinterName, b.PrinterName, StringComparison.OrdinalIgnoreCase)
                && String.Equals(a.ServerName, b.ServerName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
