// Stand-in for the other tables of a Windows Installer database in WiX DTF: the File, Component and ServiceInstall tables
// (Microsoft.Deployment.WindowsInstaller.Linq.QDatabase.Files/.Components, Database.Tables and Database.OpenView with its
// View and Record). In the JSON stand-in format of QDatabase.cs each such table is an array of rows, e.g.
//   "File": [ { "File": "agent.exe", "FileName": "agent.exe|Agent.exe" } ],
//   "Component": [ { "Component": "AgentComponent", "KeyPath": "agent.exe" } ],
//   "ServiceInstall": [ { "ServiceInstall": "AgentService", "Name": "Agent", "Component_": "AgentComponent" } ]
// A view runs the "SELECT * FROM `<table>`" of TableInfo.SqlSelectString and yields every row of that table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Deployment.WindowsInstaller.Linq.Entities;

namespace Microsoft.Deployment.WindowsInstaller.Linq.Entities
{
    /// <summary>A row of the File table.</summary>
    public sealed class File_
    {
        public string File { get; set; }

        /// <summary>"short|long" names, or one name.</summary>
        public string FileName { get; set; }
    }

    /// <summary>A row of the Component table.</summary>
    public sealed class Component_
    {
        public string Component { get; set; }

        public string KeyPath { get; set; }
    }
}

namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class TableInfo
    {
        internal TableInfo(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string SqlSelectString => "SELECT * FROM `" + Name + "`";
    }

    public sealed class TableCollection
    {
        private readonly IDictionary<string, List<Dictionary<string, string>>> _tables;

        internal TableCollection(IDictionary<string, List<Dictionary<string, string>>> tables)
        {
            _tables = tables;
        }

        public bool Contains(string table) => _tables.ContainsKey(table);

        public TableInfo this[string table] => _tables.ContainsKey(table) ? new TableInfo(table) : null;
    }

    public sealed class Record : IDisposable
    {
        private readonly IDictionary<string, string> _fields;

        internal Record(IDictionary<string, string> fields)
        {
            _fields = fields;
        }

        /// <summary>An empty field reads as an empty string; a column the table does not have throws.</summary>
        public string GetString(string fieldName)
        {
            if (!_fields.TryGetValue(fieldName, out var value))
            {
                throw new ArgumentOutOfRangeException(nameof(fieldName), "The record has no field " + fieldName + ".");
            }

            return value ?? string.Empty;
        }

        public void Dispose()
        {
        }
    }

    public sealed class View : IEnumerable<Record>, IDisposable
    {
        private readonly List<Dictionary<string, string>> _rows;
        private bool _executed;

        internal View(List<Dictionary<string, string>> rows)
        {
            _rows = rows;
        }

        public void Execute()
        {
            _executed = true;
        }

        public IEnumerator<Record> GetEnumerator()
        {
            if (!_executed)
            {
                throw new InvalidOperationException("The view was not executed.");
            }

            return _rows.Select(r => new Record(r)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Deployment.WindowsInstaller.Linq
{
    public partial class QDatabase
    {
        private readonly Dictionary<string, List<Dictionary<string, string>>> _tables =
            new Dictionary<string, List<Dictionary<string, string>>>(StringComparer.Ordinal);

        public TableCollection Tables => new TableCollection(_tables);

        public IEnumerable<File_> Files => Rows("File").Select(r => new File_ { File = Field(r, "File"), FileName = Field(r, "FileName") });

        public IEnumerable<Component_> Components => Rows("Component").Select(r => new Component_ { Component = Field(r, "Component"), KeyPath = Field(r, "KeyPath") });

        /// <summary>Runs a "SELECT * FROM table" query; other queries are not understood here.</summary>
        public View OpenView(string sqlFormat, params object[] args)
        {
            var match = Regex.Match(sqlFormat ?? string.Empty, @"^\s*SELECT\s+\*\s+FROM\s+`?(?<table>\w+)`?\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new NotSupportedException("Only SELECT * FROM <table> is understood: " + sqlFormat);
            }

            var table = match.Groups["table"].Value;
            if (!_tables.ContainsKey(table))
            {
                throw new InvalidOperationException("The database has no table " + table + ".");
            }

            return new View(_tables[table]);
        }

        private IEnumerable<Dictionary<string, string>> Rows(string table) =>
            _tables.TryGetValue(table, out var rows) ? rows : Enumerable.Empty<Dictionary<string, string>>();

        private static string Field(IDictionary<string, string> row, string name) => row.TryGetValue(name, out var value) ? value : null;

        private void ReadTables(JsonElement root)
        {
            if (root.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            foreach (var table in root.EnumerateObject().Where(t => t.Value.ValueKind == JsonValueKind.Array))
            {
                _tables[table.Name] = table.Value.EnumerateArray()
                    .Where(r => r.ValueKind == JsonValueKind.Object)
                    .Select(r => r.EnumerateObject().ToDictionary(
                        f => f.Name,
                        f => f.Value.ValueKind == JsonValueKind.String ? f.Value.GetString() : f.Value.ValueKind == JsonValueKind.Null ? null : f.Value.GetRawText(),
                        StringComparer.Ordinal))
                    .ToList();
            }
        }
    }
}
