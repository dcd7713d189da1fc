// Stand-in for the update search of the Windows Update Agent COM server (WUApiLib.UpdateSession, IUpdateSearcher and
// the update and history collections) over the update store of UpdateStore.cs. Search takes the agent's criteria
// language as far as plain terms go: "Name=Value" or "Name!=Value" terms joined by "and", groups joined by "or", e.g.
// "IsInstalled=0 and Type='Software' and IsHidden=0". Other criteria fail with WU_E_INVALID_CRITERIA, as the agent does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace WUApiLib
{
    public enum UpdateOperation
    {
        uoInstallation = 1,
        uoUninstallation = 2
    }

    public enum OperationResultCode
    {
        orcNotStarted = 0,
        orcInProgress = 1,
        orcSucceeded = 2,
        orcSucceededWithErrors = 3,
        orcFailed = 4,
        orcAborted = 5
    }

    public interface IUpdateIdentity
    {
        string UpdateID { get; }
    }

    public interface ICategory
    {
        string Name { get; }
    }

    public interface IUpdate
    {
        IUpdateIdentity Identity { get; }
        string Title { get; }
        string Description { get; }
        IEnumerable Categories { get; }
        IEnumerable MoreInfoUrls { get; }
        string SupportUrl { get; }
        IEnumerable KBArticleIDs { get; }
        string MsrcSeverity { get; }
        bool IsDownloaded { get; }
    }

    public interface IUpdate2 : IUpdate
    {
        bool IsPresent { get; }
        bool RebootRequired { get; }
    }

    public interface IUpdateCollection
    {
        int Count { get; }
        IUpdate this[int index] { get; }
    }

    /// <summary>
    /// The agent's search result also has ResultCode, RootCategories and Warnings; this stub gives
    /// only Updates, so code that reads the others will not compile against it.
    /// </summary>
    public interface ISearchResult
    {
        IUpdateCollection Updates { get; }
    }

    public interface IUpdateHistoryEntry
    {
        IUpdateIdentity UpdateIdentity { get; }
        string Title { get; }
        string Description { get; }
        string SupportUrl { get; }
        UpdateOperation Operation { get; }
        OperationResultCode ResultCode { get; }
        DateTime Date { get; }
    }

    public interface IUpdateHistoryEntry2 : IUpdateHistoryEntry
    {
        IEnumerable Categories { get; }
    }

    public interface IUpdateHistoryEntryCollection
    {
        int Count { get; }
        IUpdateHistoryEntry this[int index] { get; }
    }

    public interface IUpdateSearcher
    {
        ISearchResult Search(string criteria);
        int GetTotalHistoryCount();
        IUpdateHistoryEntryCollection QueryHistory(int startIndex, int count);
    }

    /// <summary>
    /// Unlike the agent's session, this one has no settings such as ClientApplicationID, and the
    /// searcher it creates has no Online or ServerSelection options: every search reads the local
    /// JSON store.
    /// </summary>
    public class UpdateSession
    {
        public IUpdateSearcher CreateUpdateSearcher() => new UpdateSearcher();
    }

    internal sealed class UpdateSearcher : IUpdateSearcher
    {
        private const int InvalidCriteria = unchecked((int)0x80240032);

        private static readonly Regex Term = new Regex(@"^\s*(?<name>\w+)\s*(?<op>!?=)\s*(?<value>'[^']*'|\S+)\s*$");

        /// <summary>
        /// The stub answers an IsPresent term from IsInstalled, so an update counts as present only
        /// when it is marked installed; the agent keeps IsPresent as its own property, which is
        /// also true when the update is installed for only some of its products.
        /// </summary>
        private static readonly Dictionary<string, Func<StoredUpdate, string>> Fields = new Dictionary<string, Func<StoredUpdate, string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["UpdateID"] = u => u.UpdateID,
            ["Type"] = u => u.Type,
            ["IsInstalled"] = u => u.IsInstalled ? "1" : "0",
            ["IsHidden"] = u => u.IsHidden ? "1" : "0",
            ["IsPresent"] = u => u.IsInstalled ? "1" : "0",
            ["RebootRequired"] = u => u.RebootRequired ? "1" : "0"
        };

        public ISearchResult Search(string criteria)
        {
            var groups = Regex.Split(criteria ?? string.Empty, @"\s+or\s+", RegexOptions.IgnoreCase)
                .Select(g => Regex.Split(g, @"\s+and\s+", RegexOptions.IgnoreCase).Select(Parse).ToList())
                .ToList();
            var updates = UpdateStore.Updates()
                .Where(u => groups.Any(terms => terms.All(term => term(u))))
                .Select(u => (IUpdate)new Update(u))
                .ToList();
            return new SearchResult(new ListCollection<IUpdate>(updates));
        }

        public int GetTotalHistoryCount() => UpdateStore.History().Count;

        /// <summary>Newest first, as the agent gives its history.</summary>
        public IUpdateHistoryEntryCollection QueryHistory(int startIndex, int count)
        {
            var entries = UpdateStore.History().AsEnumerable().Reverse().Skip(startIndex).Take(count)
                .Select(h => (IUpdateHistoryEntry)new HistoryEntry(h)).ToList();
            return new ListCollection<IUpdateHistoryEntry>(entries);
        }

        private static Func<StoredUpdate, bool> Parse(string text)
        {
            var match = Term.Match(text);
            if (!match.Success || !Fields.TryGetValue(match.Groups["name"].Value, out var field))
            {
                throw new COMException("The search criteria are not valid: " + text, InvalidCriteria);
            }

            var value = match.Groups["value"].Value.Trim('\'');
            var equal = match.Groups["op"].Value == "=";
            return u => string.Equals(field(u), value, StringComparison.OrdinalIgnoreCase) == equal;
        }
    }

    internal sealed class ListCollection<T> : IUpdateCollection, IUpdateHistoryEntryCollection
    {
        private readonly List<T> _items;

        public ListCollection(List<T> items)
        {
            _items = items;
        }

        public int Count => _items.Count;

        IUpdate IUpdateCollection.this[int index] => (IUpdate)_items[index];

        IUpdateHistoryEntry IUpdateHistoryEntryCollection.this[int index] => (IUpdateHistoryEntry)_items[index];
    }

    internal sealed class SearchResult : ISearchResult
    {
        public SearchResult(IUpdateCollection updates)
        {
            Updates = updates;
        }

        public IUpdateCollection Updates { get; }
    }

    internal sealed class Identity : IUpdateIdentity
    {
        public string UpdateID { get; set; }
    }

    internal sealed class Category : ICategory
    {
        public string Name { get; set; }
    }

    internal sealed class Update : IUpdate2
    {
        private readonly StoredUpdate _stored;

        public Update(StoredUpdate stored)
        {
            _stored = stored;
        }

        public IUpdateIdentity Identity => new Identity { UpdateID = _stored.UpdateID };
        public string Title => _stored.Title;
        public string Description => _stored.Description;
        public IEnumerable Categories => _stored.Categories.Select(c => new Category { Name = c }).ToList();
        public IEnumerable MoreInfoUrls => _stored.MoreInfoUrls;
        public string SupportUrl => _stored.SupportUrl;
        public IEnumerable KBArticleIDs => _stored.KBArticleIDs;
        public string MsrcSeverity => _stored.MsrcSeverity;
        public bool IsDownloaded => _stored.IsDownloaded;
        /// <summary>
        /// Like the IsPresent search term, this is the stored installed flag, not a separate
        /// presence state as the agent keeps.
        /// </summary>
        public bool IsPresent => _stored.IsInstalled;
        public bool RebootRequired => _stored.RebootRequired;
    }

    internal sealed class HistoryEntry : IUpdateHistoryEntry2
    {
        private readonly StoredHistoryEntry _stored;

        public HistoryEntry(StoredHistoryEntry stored)
        {
            _stored = stored;
        }

        public IUpdateIdentity UpdateIdentity => new Identity { UpdateID = _stored.UpdateID };
        public string Title => _stored.Title;
        public string Description => _stored.Description;
        public string SupportUrl => _stored.SupportUrl;
        public UpdateOperation Operation => (UpdateOperation)_stored.Operation;
        public OperationResultCode ResultCode => (OperationResultCode)_stored.ResultCode;
        public DateTime Date => _stored.Date;
        public IEnumerable Categories => _stored.Categories.Select(c => new Category { Name = c }).ToList();
    }
}
