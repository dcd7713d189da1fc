// Stand-in for WMI method calls (System.Management: ManagementPath, ManagementObject bound to a path,
// GetMethodParameters and InvokeMethod). Answers Win32_Service.ChangeStartMode for the services of the service table
// of ServiceProcess.cs: the new start mode is written where Windows keeps it, as the value "Start" of the registry key
// HKLM\SYSTEM\CurrentControlSet\Services\<name> (0 boot, 1 system, 2 automatic, 3 manual, 4 disabled), in the
// registry stand-in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Obrotro.Stubs.Windows;

namespace System.Management
{
    public class ManagementPath
    {
        public string Server { get; set; }

        public string NamespacePath { get; set; }

        /// <summary>The object within the namespace, e.g. Win32_Service.Name='Spooler'.</summary>
        public string RelativePath { get; set; }
    }

    public partial class ManagementObject
    {
        private static readonly string[] StartModes = { "Boot", "System", "Automatic", "Manual", "Disabled" };

        private readonly ManagementPath _path;

        public ManagementObject(ManagementPath path) : base(new Dictionary<string, object>())
        {
            _path = path;
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            if (!IsServiceMethod(methodName))
            {
                throw new ManagementException("Method not found");
            }

            return new ManagementBaseObject(new Dictionary<string, object> { ["StartMode"] = null });
        }

        /// <summary>
        /// Returns the method's out parameters; ReturnValue is 0 on success and 21 (invalid parameter) for an unknown
        /// start mode, as Win32_Service.ChangeStartMode answers. An object that does not exist throws "Not found".
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            if (!IsServiceMethod(methodName))
            {
                throw new ManagementException("Method not found");
            }

            var match = Regex.Match(_path?.RelativePath ?? string.Empty, @"^Win32_Service\.Name='(?<name>[^']*)'$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ManagementException("Invalid object path");
            }

            var startMode = StartModes.FirstOrDefault(m => string.Equals(m, inParameters?["StartMode"] as string, StringComparison.OrdinalIgnoreCase));
            if (startMode == null)
            {
                return new ManagementBaseObject(new Dictionary<string, object> { ["ReturnValue"] = 21u });
            }

            var tablePath = Path.Combine(StubState.Folder("services"), "services.json");
            var table = File.Exists(tablePath) ? JsonNode.Parse(File.ReadAllText(tablePath)) as JsonArray : null;
            var entry = table?.OfType<JsonObject>().FirstOrDefault(e =>
                string.Equals((string)e["ServiceName"], match.Groups["name"].Value, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                throw new ManagementException("Not found");
            }

            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\" + (string)entry["ServiceName"]))
            {
                key.SetValue("Start", Array.IndexOf(StartModes, startMode), Microsoft.Win32.RegistryValueKind.DWord);
            }

            return new ManagementBaseObject(new Dictionary<string, object> { ["ReturnValue"] = 0u });
        }

        private bool IsServiceMethod(string methodName) =>
            string.Equals(methodName, "ChangeStartMode", StringComparison.OrdinalIgnoreCase) &&
            (_path?.RelativePath ?? string.Empty).StartsWith("Win32_Service", StringComparison.OrdinalIgnoreCase);
    }
}
