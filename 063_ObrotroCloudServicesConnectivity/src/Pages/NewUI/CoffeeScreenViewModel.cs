/*
 * Runs a connectivity check when this wizard page is shown, or when the user asks for one, and
 * reports the outcome as a timestamped event list plus success and failure flags that the view
 * binds to. TestConnectivity picks one of two routes. With AsService set, it asks the remote
 * service through CheckUsingRemote, which makes up to three attempts and waits for providers to be
 * ready. Otherwise CheckUsingLocal applies the machine proxy settings and probes the endpoints
 * from this process. Results that have a Uri are logged, and the failing ones are stored in the
 * shared ConnectivityCheckSharedData together with the overall status. When the user re-runs the
 * check, packet capture can be wrapped around it.
 */
namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages.NewUI;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.ConnectivityCheck.Contracts;
using Obrotro.CloudServices.ConnectivityCheck.Contracts.Models;
using Obrotro.CloudServices.SetupTools;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;

using JetBrains.Annotations;

/// <summary>
/// Check Cloud Connect State View Model
/// </summary>
public class CoffeeScreenViewModel : PageViewModel
{
    /// <summary>
    /// Gets bool IsSuccess.
    /// </summary>
    public bool IsSuccess
    {
        // Set to true only when every kept result succeeded, and reset to false at the start of
        // each run.
        get => this.Get(() => this.IsSuccess);
        set => this.Set(() => this.IsSuccess, value);
    }

    /// <summary>
    /// Gets bool Is failure
    /// </summary>
    public bool IsFailure
    {
        // Set on any failed result or on any exception; while a run is in progress, this flag and
        // IsSuccess are both false.
        get => this.Get(() => this.IsFailure);
        set => this.Set(() => this.IsFailure, value);
    }

    /// <summary>
    /// Gets NextButton text
    /// </summary>
    public string NextButtonText
    {
        // Set only after a run ends, in either outcome, to the close-button resource text.
        get => this.Get(() => this.NextButtonText);
        set => this.Set(() => this.NextButtonText, value);
    }

    /// <summary>
    /// Gets Next enabled
    /// </summary>
    public bool NextButtonEnabled
    {
        get => this.Get(() => this.NextButtonEnabled);
        set => this.Set(() => this.NextButtonEnabled, value);
    }

    /// <summary>
    /// Gets Control buttons enabled
    /// </summary>
    public bool ControlButtonsEnabled
    {
        // False for the whole duration of a run, so the commands bound to it cannot start a second
        // run until this one finishes.
        get => this.Get(() => this.ControlButtonsEnabled);
        set => this.Set(() => this.ControlButtonsEnabled, value);
    }

    /// <summary>
    /// Gets status title
    /// </summary>
    public string StatusTitle
    {
        get => this.Get(() => this.StatusTitle);
        set => this.Set(() => this.StatusTitle, value);
    }

    /// <summary>
    /// Gets status message
    /// </summary>
    public string StatusMessage
    {
        get => this.Get(() => this.StatusMessage);
        set => this.Set(() => this.StatusMessage, value);
    }

    /// <summary>
    /// Gets and sets ViewLogClickCommand
    /// </summary>
    public ICommand ViewLogClickCommand { get; set; }

    /// <summary>
    /// Gets and sets NextButtonClickCommand
    /// </summary>
    public ICommand NextButtonClickCommand { get; set; }

    /// <summary>
    /// Gets and sets CopyEventCommand
    /// </summary>
    public ICommand CopyEventCommand { get; set; }

    /// <summary>
    /// Gets and sets ClearResultsClickCommand
    /// </summary>
    public ICommand ClearResultsClickCommand { get; set; }

    /// <summary>
    /// Gets and sets RunTestsClickCommand
    /// </summary>
    public ICommand RunTestsClickCommand { get; set; }

    /// <summary>
    /// Overrides for FormatName: when a raw provider name is a key here, its value is returned
    /// instead of the derived display name.
    /// </summary>
    private readonly Dictionary<string, string> _processNames;

    /// <summary>
    /// Backing list for EventList; AddEvent appends to it and ClearResults empties it.
    /// </summary>
    private ObservableCollection<EventItem> _eventList;

    private readonly string _logPath;

    /// <summary>
    /// Stores capture output under the path returned when capture starts; the capture's own
    /// messages go to the shared logger at debug level.
    /// </summary>
    private readonly PacketCapture _packetCapture;

    /// <summary>
    /// Gets SharedData
    /// </summary>
    private ConnectivityCheckSharedData ConnCheckSharedData { get; }

    /// <summary>
    /// Raised by OnPropertyChanged for EventList and EnablePacketCapture, which, unlike the other
    /// bound properties, do not use the base Get/Set helpers.
    /// </summary>
    private event PropertyChangedEventHandler LocalPropertyChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="CoffeeScreenViewModel"/> class.
    /// </summary>
    /// <param name="connCheckSharedData">State shared with the host and the other pages</param>
    /// <param name="logPath">Path of the log file whose folder View log opens</param>
    public CoffeeScreenViewModel(ConnectivityCheckSharedData connCheckSharedData, string logPath)
        : base((Obrotro.CloudServices.SetupTools.Setup.UI.MainViewModelSharedData)null)
    {
        this.ConnCheckSharedData = connCheckSharedData;
        this._logPath = logPath;
        this._packetCapture = new PacketCapture(message => connCheckSharedData.Logger.Debug(message));
        this._processNames = new Dictionary<string, string>();
        this.EventList = new ObservableCollection<EventItem>();

        // Each command wraps a method of this class; ClearResults and RunTests are private and are
        // reachable only through these commands.
        this.ViewLogClickCommand = new SimpleCommand(this.ViewInstallLogs);
        this.NextButtonClickCommand = new SimpleCommand(this.FinishWizard);
        this.CopyEventCommand = new SimpleCommand(this.CopyInstallLogs);
        this.ClearResultsClickCommand = new SimpleCommand(this.ClearResults);
        this.RunTestsClickCommand = new SimpleCommand(this.RunTests);

        // All wizard navigation buttons are hidden and disabled, so this page is left through
        // FinishWizard. SelectedAction starts a check without packet capture.
        this.WizardPage = new WizardPage
        {
            Name = this.GetType().Name,
            Title = this.GetType().Name,
            IsNavigationPaneVisible = false,
            ContentFunc = this.CreateView,
            BackButton = { IsEnabled = false, IsVisible = false },
            NextButton = { IsEnabled = false, IsVisible = false },
            CancelButton = { IsEnabled = false, IsVisible = false },
            SelectedAction = this.OnPageShown
        };
    }

    /// <summary>
    /// Gets and sets EventList
    /// </summary>
    public ObservableCollection<EventItem> EventList
    {
        get
        {
            return this._eventList;
        }

        set
        {
            this._eventList = value;
            this.OnPropertyChanged(nameof(this.EventList));
        }
    }

    /// <summary>
    /// Process cancel
    /// </summary>
    /// <returns>true</returns>
    [UsedImplicitly]
    protected override bool ProcessCancel()
    {
        return true;
    }

    /// <summary>
    /// Add event log message
    /// </summary>
    /// <param name="message">Message</param>
    /// <param name="isSucceess">Is success</param>
    private void AddEvent(string message, bool isSucceess)
    {
        // The list entry gets a local-time prefix in month-day-year 24-hour form, while the logger
        // receives the bare message.
        this.EventList.Add(new EventItem
        {
            Message = DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss") + ": " + message,
            IsSuccess = isSucceess
        });

        // The success flag chooses the log level: Information for success, Error for failure.
        if (isSucceess)
        {
            this.ConnCheckSharedData.Logger.Information(message);
        }
        else
        {
            this.ConnCheckSharedData.Logger.Error(message);
        }
    }

    /// <summary>
    /// Notify property has changed
    /// </summary>
    /// <param name="propertyName">Property name</param>
    protected virtual void OnPropertyChanged(string propertyName)
    {
        this.LocalPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Command function to open log file folder.
    /// </summary>
    public void ViewInstallLogs()
    {
        try
        {
            // Opens the folder that contains the log file through the shell. Any exception, such
            // as one caused by an unusable path, is added to the event list as a failure and
            // written to trace instead of being thrown.
            using var process = Process.Start(Path.GetDirectoryName(this._logPath));
        }
        catch (Exception ex)
        {
            this.AddEvent($"CoffeeScreenViewModel ERROR {ex}", false);
            LocalTrace.WriteLine(ex.ToString());
        }
    }

    /// <summary>
    /// Command function to copy install log messages
    /// </summary>
    public void CopyInstallLogs()
    {
        // Joins every entry, timestamp included, one per line in list order.
        var sb = new StringBuilder();
        foreach (var item in this.EventList)
        {
            sb.AppendLine(item.Message);
        }

        System.Windows.Clipboard.SetText(sb.ToString());
    }

    /// <summary>
    /// Command function to Clear the results of a previous test
    /// </summary>
    private void ClearResults()
    {
        // Clears only the visible list; the shared Results and the logger output are left
        // unchanged.
        this.EventList.Clear();
    }

    /// <summary>
    /// Read only by RunTests; the check that runs when the page is shown ignores it.
    /// </summary>
    private bool _packetCaptureEnabled;

    /// <summary>
    /// Gets or sets if packet capture should be enabled
    /// </summary>
    public bool EnablePacketCapture
    {
        get => this._packetCaptureEnabled;
        set
        {
            this._packetCaptureEnabled = value;
            this.OnPropertyChanged(nameof(this.EnablePacketCapture));
        }
    }

    /// <summary>
    /// Test the connectivity
    /// </summary>
    private async void TestConnectivity(bool packetCapture = false)
    {
        // Re-enabled at the end of the method whether the check succeeded, failed or threw.
        this.ControlButtonsEnabled = false;
        try
        {
            // Clears the previous outcome so the view and the shared data show nothing stale while
            // the run is in progress.
            this.IsSuccess = false;
            this.IsFailure = false;
            this.ConnCheckSharedData.Results = new ResultItemViewModel[] { };

            await Task.Delay(TimeSpan.FromSeconds(1));

            string capturePath = null;
            if (packetCapture)
            {
                // Capture starts before the check so it covers all of the check's traffic; the
                // returned path is used later for conversion and for the event message.
                capturePath = this._packetCapture.StartPacketCapture();
                this.AddEvent("Started packet capture", true);
            }

            IList<ResultItemViewModel> results;
            // The finally block stops and converts the capture even when the check throws; the
            // exception then reaches the outer catch.
            try
            {
                results = this.ConnCheckSharedData.AsService
                    ? await this.CheckUsingRemote()
                    : await this.CheckUsingLocal();
            }
            finally
            {
                if (packetCapture)
                {
                    this._packetCapture.StopPacketCapture();
                    this._packetCapture.ConvertPacketCapture(capturePath);
                }
            }

            // Entries with no Uri are dropped before logging and evaluation, so they count neither
            // as successes nor as failures.
            results = results.Where(r => !String.IsNullOrEmpty(r.Uri)).ToList();

            // These context lines go only to the logger, not to the event list; a missing registry
            // value is written as NOT SET.
            this.ConnCheckSharedData.Logger.Information("CustomerId = " + RegistryHelper.GetSetting(SettingSection.AgentFoundation, "CustomerName", "NOT SET"));
            this.ConnCheckSharedData.Logger.Information("EdgeServerId = " + RegistryHelper.GetSetting(SettingSection.AgentFoundation, "EdgeServerId", "NOT SET"));
            this.ConnCheckSharedData.Logger.Information("MachineName = " + Dns.GetHostEntry(string.Empty).HostName);
            foreach (var item in results)
            {
                this.LogConnectivityCheck(item.Uri, item.Description, item.IsSuccess);
            }

            if (packetCapture)
            {
                this.AddEvent($"Packet capture saved to {capturePath}", true);
            }

            // All returns true for an empty sequence, so a run in which every result was filtered
            // out is reported as a success.
            if (results.All(r => r.IsSuccess))
            {
                this.IsSuccess = true;
            }
            else
            {
                this.IsFailure = true;
                // Lists each failed result as "Uri : Target", one per line.
                string failedList = String.Join(Environment.NewLine, results.Where(r => !r.IsSuccess).Select(r => r.Uri + " : " + r.Target));
                this.AddEvent($"Connectivity check error : failed check details {failedList}", false);
            }

            // On a completed run the error message is cleared, the shared Results hold only the
            // failures, and CheckStatus copies IsSuccess.
            this.ConnCheckSharedData.CheckFailedErrorMessage = null;
            this.ConnCheckSharedData.Results = results.Where(r => !r.IsSuccess).ToList();
            this.ConnCheckSharedData.SharedConnectivityData.CheckStatus = this.IsSuccess;
        }
        catch (Exception ex)
        {
            // Any exception from setup, the check or logging lands here. IsSuccess stays false,
            // the shared Results keep the empty array set at the start, and the explanation
            // resource is stored for the host.
            this.IsFailure = true;
            this.ConnCheckSharedData.CheckFailedErrorMessage = Resources.Errors_RemoteConnectivityErrorExplanation;
            this.AddEvent($"Connectivity check error, message {this.ConnCheckSharedData.CheckFailedErrorMessage} details {ex}", false);
        }

        // Runs after either outcome, turning the Next button into an enabled Close button.
        this.NextButtonText = Resources.CloseButtonText;
        this.NextButtonEnabled = true;
        this.ControlButtonsEnabled = true;
    }

    /// <summary>
    /// Check connectivity using the service
    /// </summary>
    /// <remarks>
    /// To release the remote client connection, do not share the remote client client across invocation
    /// </remarks>
    private async Task<IList<ResultItemViewModel>> CheckUsingRemote()
    {
        // At most three attempts, each with its own client that is disposed when the attempt ends.
        int attempt = 1;
        while (attempt <= 3)
        {
            try
            {
                using var remoteClient = new RemoteConnectivityCheckClient();
                // The caller type is sent as the enum name: Manual when CalledByUser is set, and
                // Auto otherwise.
                var createConnectivityModel = new CreateConnectivityCheckModel
                {
                    CallerType = this.ConnCheckSharedData.CalledByUser ? CallerType.Manual.ToString() : CallerType.Auto.ToString()
                };

                // check readiness
                var providersStatus = new ProviderStatusModel { ProvidersReady = await remoteClient.AreProvidersReady() };
                // Polls every 10 seconds until the service reports its providers ready; each round
                // adds two success events.
                while (!providersStatus.ProvidersReady)
                {
                    this.AddEvent("Waiting 10 more seconds for Providers to be ready.", true);
                    this.AddEvent($"InMaintenance: {providersStatus.InMaintenance}, IsComponentsInstalled: {providersStatus.IsComponentsInstalled}, ProvidersRegisteredFromConfigurationCount: {providersStatus.ProvidersRegisteredForHealthChecksCount} CurrentProvidersAlreadyRegisteredCount: {providersStatus.ProvidersRegistered?.Count}, Providers: [{string.Join(", ", providersStatus.ProvidersRegistered ?? Enumerable.Empty<string>())}].", true);
                    await Task.Delay(TimeSpan.FromSeconds(10));
                    providersStatus = new ProviderStatusModel { ProvidersReady = await remoteClient.AreProvidersReady() };
                }

                // safety measure waiting after providers ready
                await Task.Delay(TimeSpan.FromSeconds(15));

                // Rewrites display fields before wrapping each result. Connectivity results take
                // their label from the formatted provider, and provider-connectivity results have
                // both name and provider formatted.
                var results = (await remoteClient.Check(createConnectivityModel)).Select(r =>
                {
                    if (r.IsConnectivity)
                    {
                        r.Label = FormatName(r.Provider);
                    }

                    if (r.IsProviderConnectivity)
                    {
                        r.Name = FormatName(r.Name);
                        r.Provider = FormatName(r.Provider);
                    }

                    return new ResultItemViewModel(r);
                });

                // ToList runs the projection once, so FormatName does not mutate the results again
                // on later enumerations.
                return results.ToList();
            }
            catch (RemoteConnectivityCheckException ex)
            {
                // Only RemoteConnectivityCheckException is retried; any other exception leaves at
                // once. The third failure is rethrown to TestConnectivity.
                this.AddEvent($"CoffeeScreenViewModel ERROR {ex}", false);
                if (attempt == 3)
                {
                    throw;
                }
            }

            // Reached only after a caught failure, because a successful attempt returns; there is
            // a 3.5-second pause before the next attempt.
            await Task.Delay(TimeSpan.FromSeconds(3.5)); // wait for a while and keep it here.
            ++attempt;
        }

        // By the third attempt the loop either returns or rethrows, so these lines only close the
        // path in which every branch must return or throw.
        this.AddEvent("CoffeeScreenViewModel Unreachable", false);
        throw new InvalidOperationException("Unreachable");
    }

    /// <summary>
    /// Check connectivity without the service
    /// </summary>
    private async Task<IList<ResultItemViewModel>> CheckUsingLocal()
    {
        // Changes the process-wide WebRequest.DefaultWebProxy before the probes run.
        this.ConfigureProxy();

        var results = (await this.CheckUserConnectivity()).Select(r => new ResultItemViewModel(r));

        return results.ToList();
    }

    /// <summary>
    /// Convert windows bypass proxy url to .NET syntax
    /// </summary>
    /// <returns>Regex bypass url</returns>
    private static string WindowsBypassUriToRegex(string bypassUri)
    {
        // Escaping dots first keeps the dots added for "*" unescaped. For example, "*.corp.local"
        // becomes ".*\.corp\.local", then "((http|https)://)?.*\.corp\.local", and finally that
        // string anchored with "^" and "$".
        bypassUri = bypassUri.Replace(".", "\\.").Replace("*", ".*");
        // An entry that already names a scheme is only anchored; it gets no optional scheme
        // prefix.
        if (!bypassUri.Contains("://"))
        {
            bypassUri = "((http|https)://)?" + bypassUri;
        }

        return "^" + bypassUri + "$";
    }

    /// <summary>
    /// Configure proxy configurations while running locally
    /// </summary>
    private void ConfigureProxy()
    {
        var proxyConfig = new AgentFoundation.OnPremiseCommon.ProxyManager.ProxyManager().RetrieveProxy();
        if (proxyConfig.IsProxyConfigured)
        {
            // The Windows bypass string is split on ";", with each entry converted to a regex; an
            // empty or whitespace string gives a null list.
            var bypasslist = string.IsNullOrWhiteSpace(proxyConfig.BypassList) ? null : proxyConfig.BypassList.Split(';').Select(WindowsBypassUriToRegex).ToArray();
            var proxyUrl = proxyConfig.ProxyServers;
            if (!proxyUrl.StartsWith("http://"))
            {
                proxyUrl = "http://" + proxyUrl;
            }

            // BypassProxyOnLocal is false, so local addresses are bypassed only if the converted
            // list matches them; requests authenticate with the current user's default network
            // credentials.
            WebRequest.DefaultWebProxy = new WebProxy(new Uri(proxyUrl), false, bypasslist, CredentialCache.DefaultNetworkCredentials);
        }
        else
        {
            // With no proxy configured the default proxy is cleared, so the probes connect
            // directly.
            WebRequest.DefaultWebProxy = null;
        }
    }

    /// <summary>
    /// Check connectivity using the local machine
    /// </summary>
    /// <returns>Awaitable task</returns>
    private async Task<IList<ConnectivityCheckResult>> CheckUserConnectivity()
    {
        // The three probes (agenthub ping, trust ping, blob download) run concurrently, and their
        // results come back in that order. If any probe throws, the whole call faults.
        return await Task.WhenAll(new List<IConnectivityCheck>
        {
            CheckConnectivity.ForWorkspacesApi(new(GenerateServiceApiUri(this.ConnCheckSharedData.GalnozoServiceUrlFormat, "agenthub", "root/ping")), Label.ConvertServiceFormatUri(this.ConnCheckSharedData.GalnozoServiceUrlFormat)),
            CheckConnectivity.ForWorkspacesApi(new(GenerateServiceApiUri(this.ConnCheckSharedData.GalnozoServiceUrlFormat, "trust", "root/ping")), Label.ConvertServiceFormatUri(this.ConnCheckSharedData.GalnozoServiceUrlFormat)),
            CheckConnectivity.ForBlobStorage(new(this.ConnCheckSharedData.DownloadUrl))
        }
            .Select(c => c.ExecuteAsync(CancellationToken.None))).ConfigureAwait(false);
    }

    private void LogConnectivityCheck(string uri, string description, bool isSuccess)
    {
        // For example, a failed local probe logs "Connectivity check to [uri] executed as a user
        // Failed reason: description".
        var method = this.ConnCheckSharedData.AsService ? "service" : "user";
        var result = isSuccess ? "Succeeded" : "Failed";
        var detail = isSuccess ? "" : $" reason: {description}";
        var eventMsg = $"Connectivity check to [{uri}] executed as a {method} {result}{detail}";

        this.AddEvent(eventMsg, isSuccess);
    }

    /// <summary>
    /// Generate service api uri
    /// </summary>
    /// <param name="serviceAddressFormat">Service address format</param>
    /// <param name="serviceName">Service name</param>
    /// <param name="path">Path</param>
    /// <returns>Service api uri</returns>
    private static string GenerateServiceApiUri(string serviceAddressFormat, string serviceName, string path)
    {
        var baseUrl = serviceAddressFormat?.Replace("https://service", "https://" + serviceName) ?? string.Empty;
        try
        {
            // If UriBuilder rejects the base, the base string is returned unchanged.
            return new UriBuilder(baseUrl) { Path = path }.Uri.AbsoluteUri;
        }
        catch (Exception)
        {
            return baseUrl;
        }
    }

    private string FormatName(string providerName)
    {
        // A mapped name is returned as is, with no further formatting.
        if (this._processNames.ContainsKey(providerName))
        {
            return this._processNames[providerName];
        }

        // Each capital letter gets a space before it, then "_x64" is removed and only then every
        // remaining "_", and the result is trimmed. For example, "HealthCheck_x64" becomes "
        // Health Check_x64", then " Health Check", then "Health Check".
        return string.Concat(providerName.Select(p => char.IsUpper(p) ? $" {p}" : $"{p}")).Replace("_x64", string.Empty).Replace("_", string.Empty).Trim();
    }

    /// <summary>
    /// Create the view of this page
    /// </summary>
    /// <param name="page">Wizard page</param>
    /// <returns>The view</returns>
    private object CreateView(WizardPage page)
    {
        // Builds a new view on each call, bound to this same view model instance.
        return new CoffeeScreenView { DataContext = this };
    }

    /// <summary>
    /// Run the connectivity check when the page is shown
    /// </summary>
    /// <param name="page">Wizard page</param>
    private void OnPageShown(WizardPage page)
    {
        // Starts the async run and returns straight away; packet capture is never used on this
        // path, whatever EnablePacketCapture says.
        this.TestConnectivity(false);
    }

    /// <summary>
    /// Command function to run the tests again
    /// </summary>
    private void RunTests()
    {
        // A user-started run uses the current value of the packet capture checkbox.
        this.TestConnectivity(this._packetCaptureEnabled);
    }

    /// <summary>
    /// Command function to finish the wizard
    /// </summary>
    private void FinishWizard()
    {
        // Delegates to the wizard's own finish button, the only way off this page, because the
        // navigation buttons are hidden.
        this.WizardPage.FinishButton.Execute();
    }
}
