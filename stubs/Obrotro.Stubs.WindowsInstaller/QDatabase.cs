// Stand-in for the Windows Installer database of WiX DTF (Microsoft.Deployment.WindowsInstaller.DatabaseOpenMode,
// Microsoft.Deployment.WindowsInstaller.Linq.QDatabase and its Property table). Without msi.dll a real .msi file cannot
// be opened here, so a database is a small JSON file standing in for it:
//   { "Property": { "ProductName": "Agent", "ProductCode": "{...}", "UpgradeCode": "{...}", "ProductVersion": "1.2.3" } }
// The "Property" member is the database's Property table; a database without it has no Property table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Deployment.WindowsInstaller.Linq.Entities;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum DatabaseOpenMode
    {
        ReadOnly = 0
    }
}

namespace Microsoft.Deployment.WindowsInstaller.Linq.Entities
{
    /// <summary>A row of the Property table.</summary>
    public sealed class Property_
    {
        public string Property { get; set; }

        public string Value { get; set; }
    }
}

namespace Microsoft.Deployment.WindowsInstaller.Linq
{
    public partial class QDatabase : IDisposable
    {
        private readonly List<Property_> _properties;

        public QDatabase(string filePath, DatabaseOpenMode mode)
        {
            FilePath = filePath;
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(File.ReadAllText(filePath));
            }
            catch (JsonException e)
            {
                throw new InvalidDataException("The file " + filePath + " is not a database in the stand-in (JSON) format: " + e.Message, e);
            }

            using (document)
            {
                if (document.RootElement.ValueKind == JsonValueKind.Object &&
                    document.RootElement.TryGetProperty("Property", out var table) &&
                    table.ValueKind == JsonValueKind.Object)
                {
                    _properties = table.EnumerateObject()
                        .Select(p => new Property_ { Property = p.Name, Value = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText() })
                        .ToList();
                }

                ReadTables(document.RootElement);
            }
        }

        public string FilePath { get; }

        /// <summary>The Property table, or null when the database has none.</summary>
        public IEnumerable<Property_> Properties => _properties;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>The database is read whole when opened, so no file handle is left to close.</summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
