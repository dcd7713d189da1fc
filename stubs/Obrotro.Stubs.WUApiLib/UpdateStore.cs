// Stand-in for the update store of the Windows Update Agent: the updates this machine knows of and the history of
// installs and removals are the JSON files "wua/updates.json" and "wua/history.json" in the Windows stand-in state
// folder (OBROTRO_WINDOWS_STATE_DIR, default <temp>/obrotro-windows). A missing file means none.
//   updates.json: [ { "UpdateID", "Title", "Description", "SupportUrl", "MoreInfoUrls": [], "KBArticleIDs": [],
//                     "Categories": [], "MsrcSeverity", "Type" ("Software"|"Driver"), "IsInstalled", "IsHidden",
//                     "IsDownloaded", "RebootRequired" } ]
//   history.json: [ { "UpdateID", "Title", "Description", "SupportUrl", "Categories": [], "Operation" (1 install,
//                     2 removal), "ResultCode" (0-5, see OperationResultCode), "Date" } ] in the order they happened
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace WUApiLib
{
    internal sealed class StoredUpdate
    {
        public string UpdateID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string SupportUrl { get; set; }
        public string[] MoreInfoUrls { get; set; } = Array.Empty<string>();
        public string[] KBArticleIDs { get; set; } = Array.Empty<string>();
        public string[] Categories { get; set; } = Array.Empty<string>();
        public string MsrcSeverity { get; set; }
        public string Type { get; set; } = "Software";
        public bool IsInstalled { get; set; }
        public bool IsHidden { get; set; }
        public bool IsDownloaded { get; set; }
        public bool RebootRequired { get; set; }
    }

    internal sealed class StoredHistoryEntry
    {
        public string UpdateID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string SupportUrl { get; set; }
        public string[] Categories { get; set; } = Array.Empty<string>();
        public int Operation { get; set; }
        public int ResultCode { get; set; }
        public DateTime Date { get; set; }
    }

    internal static class UpdateStore
    {
        public static List<StoredUpdate> Updates() => Read<StoredUpdate>("updates.json");

        public static List<StoredHistoryEntry> History() => Read<StoredHistoryEntry>("history.json");

        private static List<T> Read<T>(string fileName)
        {
            var root = Environment.GetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "obrotro-windows");
            }

            var path = Path.Combine(root, "wua", fileName);
            return File.Exists(path)
                ? JsonSerializer.Deserialize<List<T>>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new List<T>()
                : new List<T>();
        }
    }
}
