/*
 * Run reads the evidence once from the four bound text properties and models the machine document
 * and then the user document against those same values. It then joins the two per-document HTML
 * pages into one page under the result name, cutting out each page's body. Model parses a document
 * into a Scope, keeps the applying policies through ApplyingPolicies and Applies, and renders
 * their names and the first configured value of each setting. Every bound value lives in the
 * PropertyBag, whose change events are forwarded as PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Group policy modeling: given the evidence of a connection (user, client name, client address, worker group),
    /// works out which policies of the computer and user documents of the ModelingScopeContext apply and which setting
    /// values result, and writes both as HTML reports. A policy applies when it is unfiltered, or when none of its
    /// enabled Exclude elements matches and, if it has enabled Include elements, one of them matches. Where policies
    /// disagree, the one earlier in the document wins.
    /// </summary>
    public sealed class ModelingWizardViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolves the modeling context from the container, and the report name starts as the
        /// wizard title. Run can execute once a user or a client name is non-blank; a client
        /// address or worker group alone does not enable it.
        /// </summary>
        public ModelingWizardViewModel(IUnityContainer container)
        {
            Context = container.Resolve<ModelingScopeContext>();
            PropertyBag = new PropertyBag();
            // Forwards each bag change as this object's PropertyChanged, so the bag-backed
            // properties notify bindings without code of their own.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            Title = Strings.ModelingWizard_Title;
            ResultNodeName = Strings.ModelingWizard_Title;
            RunCommand = new RelayCommand(o => Run(), o => !string.IsNullOrWhiteSpace(SelectedUser) || !string.IsNullOrWhiteSpace(SelectedComputer));
        }

        private ModelingScopeContext Context { get; }

        private PropertyBag PropertyBag { get; }

        public string Title { get; }

        public string ResultNodeName
        {
            get { return PropertyBag.Get<string>("ResultNodeName"); }
            set { PropertyBag.Set("ResultNodeName", value); }
        }

        public string SelectedUser
        {
            get { return PropertyBag.Get<string>("SelectedUser"); }
            set { PropertyBag.Set("SelectedUser", value); }
        }

        /// <summary>The client (computer) name the connection comes from.</summary>
        public string SelectedComputer
        {
            get { return PropertyBag.Get<string>("SelectedComputer"); }
            set { PropertyBag.Set("SelectedComputer", value); }
        }

        public string ClientIPAddress
        {
            get { return PropertyBag.Get<string>("ClientIPAddress"); }
            set { PropertyBag.Set("ClientIPAddress", value); }
        }

        public string WorkerGroup
        {
            get { return PropertyBag.Get<string>("WorkerGroup"); }
            set { PropertyBag.Set("WorkerGroup", value); }
        }

        public string ModelingHtmlResults
        {
            get { return PropertyBag.Get<string>("ModelingHtmlResults"); }
            private set { PropertyBag.Set("ModelingHtmlResults", value); }
        }

        public string ModelingHtmlComputerResults
        {
            get { return PropertyBag.Get<string>("ModelingHtmlComputerResults"); }
            private set { PropertyBag.Set("ModelingHtmlComputerResults", value); }
        }

        public string ModelingHtmlUserResults
        {
            get { return PropertyBag.Get<string>("ModelingHtmlUserResults"); }
            private set { PropertyBag.Set("ModelingHtmlUserResults", value); }
        }

        public DateTime GeneratedTime
        {
            get { return PropertyBag.Get<DateTime>("GeneratedTime"); }
            private set { PropertyBag.Set("GeneratedTime", value); }
        }

        public ICommand RunCommand { get; }

        /// <summary>The evidence the filters are matched against.</summary>
        public IDictionary<string, string> Evidence
        {
            // Builds a new case-insensitive map on each read from the current values. Blank fields
            // are left out rather than stored empty, so a filter sees no key for them. Example:
            // ClientName " PC1 " is stored as "PC1", and a WorkerGroup of spaces adds nothing.
            get
            {
                var evidence = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                Add(evidence, "User", SelectedUser);
                Add(evidence, "ClientName", SelectedComputer);
                Add(evidence, "ClientIPAddress", ClientIPAddress);
                Add(evidence, "WorkerGroup", WorkerGroup);
                return evidence;
            }
        }

        public void Run()
        {
            // Evidence is read once so that both documents are modeled against the same values. A
            // null document gives a null section, and Body turns that into nothing in the combined
            // page.
            var evidence = Evidence;
            ModelingHtmlComputerResults = Model(Context.MachinePolicyDocument, Phase.Machine, Strings.ModelingResults_ComputerPoliciesHeader, evidence);
            ModelingHtmlUserResults = Model(Context.UserPolicyDocument, Phase.User, Strings.ModelingResults_UserPoliciesHeader, evidence);
            ModelingHtmlResults = "<html><body><h1>" + Encode(ResultNodeName) + "</h1>" + Body(ModelingHtmlComputerResults) + Body(ModelingHtmlUserResults) + "</body></html>";
            // Local time of the run, set only after all three reports are built.
            GeneratedTime = DateTime.Now;
        }

        /// <summary>The policies of the document that apply to the evidence, in document order.</summary>
        public static IList<FilterSet> ApplyingPolicies(Scope scope, IDictionary<string, string> evidence)
        {
            // Keeps document order, which Model relies on to let earlier policies win each
            // setting.
            return scope.FilterSets.Where(f => Applies(f, evidence)).ToList();
        }

        private static bool Applies(FilterSetBase filterSet, IDictionary<string, string> evidence)
        {
            if (filterSet.IsUnfiltered)
            {
                return true;
            }
            // Disabled filters take no part at all: they can neither exclude nor include.
            var enabled = filterSet.Filters.Where(n => n.Filter.Enabled).ToList();
            // Any matching enabled Exclude rejects the policy, even when an Include also matches.
            if (enabled.Any(n => n.Filter.Mode == Filters.Mode.Exclude && n.Filter.IsMatch(evidence)))
            {
                return false;
            }
            var includes = enabled.Where(n => n.Filter.Mode == Filters.Mode.Include).ToList();
            // With no enabled Include, the policy applies to all evidence that no Exclude matched.
            // Example: Includes A (no match) and B (match) with Exclude C disabled: C is ignored,
            // no Exclude matches, B matches, so the policy applies.
            return includes.Count == 0 || includes.Any(n => n.Filter.IsMatch(evidence));
        }

        private string Model(Stream document, Phase phase, string header, IDictionary<string, string> evidence)
        {
            if (document == null)
            {
                return null;
            }
            // Rewinds the stream so that a repeated Run parses the document from its start.
            document.Position = 0;
            var scope = new Scope(document, phase, !Context.IsBinaryFormat, null);
            var policies = ApplyingPolicies(scope, evidence);
            // Each text taken from the document or the resources is HTML-encoded before it goes
            // into the markup.
            var html = new StringBuilder("<html><body><h2>").Append(Encode(header)).Append("</h2><ul>");
            foreach (var policy in policies)
            {
                html.Append("<li>").Append(Encode(policy.LocalizedName)).Append("</li>");
            }
            html.Append("</ul><table><tr><th>Setting</th><th>Value</th><th>Policy</th></tr>");
            // Holds the setting names seen so far, compared case-insensitively. done.Add succeeds
            // only for the first policy that configures a name, so later policies lose that
            // setting. Example: P1 and P2 both configure X, so the row shows P1's value and P2's
            // is skipped.
            var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var policy in policies)
            {
                // Within one policy the rows are sorted by display name, but the table as a whole
                // stays grouped in policy order.
                foreach (var setting in policy.Settings.Values.Where(s => s.Configured && done.Add(s.Definition.Name)).OrderBy(s => s.Definition.DisplayName))
                {
                    html.Append("<tr><td>").Append(Encode(setting.Definition.DisplayName)).Append("</td><td>").Append(Encode(setting.Summary))
                        .Append("</td><td>").Append(Encode(policy.LocalizedName)).Append("</td></tr>");
                }
            }
            return html.Append("</table></body></html>").ToString();
        }

        private static string Body(string html)
        {
            if (html == null)
            {
                return string.Empty;
            }
            // Takes the text between the first <body> tag and the last </body> tag, and 6 is the
            // length of "<body>". It is only used on pages built by Model, and every non-null page
            // from Model contains both tags.
            var start = html.IndexOf("<body>", StringComparison.Ordinal) + 6;
            return html.Substring(start, html.LastIndexOf("</body>", StringComparison.Ordinal) - start);
        }

        private static string Encode(string text)
        {
            // Null becomes an empty string, so a missing name or summary renders as an empty cell.
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }

        private static void Add(IDictionary<string, string> evidence, string key, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                evidence[key] = value.Trim();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
