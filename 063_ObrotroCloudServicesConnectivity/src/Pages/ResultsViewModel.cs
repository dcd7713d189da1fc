/*
 * Shows the failures of a connectivity check and the actions a user can take on them, all read
 * from one shared ConnectivityCheckSharedData object. The constructor fixes the intro texts once
 * and builds a WizardPage. That page's UpdateAction decides whether the page can be selected, and
 * its SelectedAction calls RefreshResults. RefreshResults sorts failing results into three
 * bindable lists and sets the flags that choose which panels and learn-more links appear. The
 * retest and back commands set two flags on SharedConnectivityData before running the page's back
 * button, so the earlier page can read them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;
using PageViewModel = Obrotro.CloudServices.SetupTools.Setup.UI.Pages.PageViewModel;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages;

public class ResultsViewModel : PageViewModel
{
    public ResultsViewModel(ConnectivityCheckSharedData connCheckShared)
        : base((Obrotro.CloudServices.SetupTools.Setup.UI.MainViewModelSharedData)null)
    {
        OnLearnMore = new SimpleCommand(() =>
        {
            Process.Start(new ProcessStartInfo(Resources.ResultsView_LearnMoreUri));
        });
        
        // This must be assigned before the three message calls below, because each of them reads
        // IsStandalone from it.
        ConnCheckSharedData = connCheckShared;

        // These texts are worked out only here, so they keep their first value even when
        // RefreshResults runs again.
        FailureIntroMessage = GetIntro();

        FailureConnectivityMessage = GetFailureConnectivityMessage();

        FailureProviderConnectivityMessage = GetFailureProviderConnectivityMessage();

        // The page has no visible back, next or cancel buttons, so leaving it goes through the
        // commands built below. SelectedAction rebuilds the lists each time the page is selected.
        WizardPage = new WizardPage
        {
            Name = GetType().Name,
            Title = GetType().Name,
            IsNavigationPaneVisible = false,
            ContentFunc = x => new ResultsView { DataContext = this },

            BackButton = { IsEnabled = false, IsVisible = false },
            NextButton = { IsEnabled = false, IsVisible = false },
            CancelButton = { IsEnabled = false, IsVisible = false },
            UpdateAction = me =>
            {
                // As a service, the page is selectable whenever any result failed or the check
                // itself reported an error. Otherwise ShowErrors must also be true.
                if (connCheckShared.AsService)
                {
                    me.IsSelectable =
                        ConnCheckSharedData.Results.Any(r => !r.IsSuccess)
                        || ConnCheckSharedData.CheckFailedErrorMessage != null;
                }
                else
                {
                    me.IsSelectable =
                        ConnCheckSharedData.SharedConnectivityData.ShowErrors
                        && (ConnCheckSharedData.Results.Any(r => !r.IsSuccess)
                            || ConnCheckSharedData.CheckFailedErrorMessage != null);
                }
            },
            SelectedAction = _ => RefreshResults()
        };

        OnRetest = new SimpleCommand(() =>
        {
            // Both flags are cleared before going back, so the earlier page starts a fresh test.
            ConnCheckSharedData.SharedConnectivityData.ShowErrors = false;
            ConnCheckSharedData.SharedConnectivityData.ShowResultDirectly = false;
            WizardPage.BackButton.Execute();
        });

        OnBack = new SimpleCommand(() =>
        {
            ConnCheckSharedData.SharedConnectivityData.ShowErrors = false;
            // The only difference from retest is that ShowResultDirectly is true here.
            ConnCheckSharedData.SharedConnectivityData.ShowResultDirectly = true;
            WizardPage.BackButton.Execute();
        });

        OnCopyToClipboard = new SimpleCommand(() =>
        {
            // A check error replaces everything else. Otherwise there are three blocks joined by
            // newlines: each external failure as Uri then Target, the connectivity Uris one per
            // line, and each provider failure as Name, Label, Description and Target, with a blank
            // line between providers. The blocks are joined even when one is empty.
            var copyText =
                CheckFailedMessage ??
                $"{string.Join(Environment.NewLine, Results.Select(r => $"{r.Uri}{Environment.NewLine}{r.Target}"))}" +
                $"{Environment.NewLine}{string.Join(Environment.NewLine, ConnectivityResults.Select(r => r.Uri))}" +
                $"{Environment.NewLine}{string.Join($"{Environment.NewLine}{Environment.NewLine}", ProviderConnectivityResults.Select(r => $"{r.Name}{Environment.NewLine}{r.Label}{Environment.NewLine}{r.Description}{Environment.NewLine}{r.Target}"))}";
            
            Clipboard.SetText(copyText);
        });
    }

    private ConnectivityCheckSharedData ConnCheckSharedData { get; }

    public ICommand OnLearnMore { get; }

    public ICommand OnCopyToClipboard { get; }
    
    public ICommand OnRetest { get; }

    public ICommand OnBack { get; }

    /// <summary>
    /// Holds failures that are neither connectivity nor provider-connectivity results, with one
    /// entry per Uri.
    /// </summary>
    public IList<ResultItemViewModel> Results { get => Get(() => Results); private set => Set(() => Results, value); }
    
    public IList<ResultItemViewModel> ConnectivityResults { get => Get(() => ConnectivityResults); private set => Set(() => ConnectivityResults, value); }
    
    public IList<ResultItemViewModel> ProviderConnectivityResults { get => Get(() => ProviderConnectivityResults); private set => Set(() => ProviderConnectivityResults, value); }

    public bool ShowBackButton { get => Get(() => ShowBackButton); private set => Set(() => ShowBackButton, value); }

    public bool ShowCheckFailed { get => Get(() => ShowCheckFailed); private set => Set(() => ShowCheckFailed, value); }
    
    public bool ShowConnectivityCheckFailed { get => Get(() => ShowConnectivityCheckFailed); private set => Set(() => ShowConnectivityCheckFailed, value); }

    public bool ShowProviderConnectivityCheckFailed { get => Get(() => ShowProviderConnectivityCheckFailed); private set => Set(() => ShowProviderConnectivityCheckFailed, value); }

    public bool ShowExternalCheckFailed { get => Get(() => ShowExternalCheckFailed); private set => Set(() => ShowExternalCheckFailed, value); }

    public bool ShowConnectivityLearnMore { get => Get(() => ShowConnectivityLearnMore); private set => Set(() => ShowConnectivityLearnMore, value); }

    public bool ShowProviderConnectivityLearnMore { get => Get(() => ShowProviderConnectivityLearnMore); private set => Set(() => ShowProviderConnectivityLearnMore, value); }
    
    public string FailureIntroMessage { get => Get(() => FailureIntroMessage); private set => Set(() => FailureIntroMessage, value); }
    
    public string FailureConnectivityMessage { get => Get(() => FailureConnectivityMessage); private set => Set(() => FailureConnectivityMessage, value); }
    
    public string FailureProviderConnectivityMessage { get => Get(() => FailureProviderConnectivityMessage); private set => Set(() => FailureProviderConnectivityMessage, value); }

    public string CheckFailedMessage { get => Get(() => CheckFailedMessage); private set => Set(() => CheckFailedMessage, value); }
    
    protected override bool ProcessCancel()
    {
        return true;
    }

    private string GetIntro()
    {
        return ConnCheckSharedData.IsStandalone
            ? Resources.ResultsView_StandaloneFailureIntro
            : Resources.ResultsView_FailureIntro;
    }
    
    private string GetFailureConnectivityMessage()
    {
        // When not standalone, this and the provider message both fall back to the general failure
        // intro.
        return ConnCheckSharedData.IsStandalone
            ? Resources.FailureConnectivityMessage
            : Resources.ResultsView_FailureIntro;
    }
    
    private string GetFailureProviderConnectivityMessage()
    {
        return ConnCheckSharedData.IsStandalone
            ? Resources.FailureProviderConnectivityMessage
            : Resources.ResultsView_FailureIntro;
    }

    public void RefreshResults()
    {
        // This uses the same test as the non-service selectability rule in UpdateAction.
        ShowBackButton = ConnCheckSharedData.SharedConnectivityData.ShowErrors
                         && (ConnCheckSharedData.Results.Any(r => !r.IsSuccess)
                             || ConnCheckSharedData.CheckFailedErrorMessage != null);

        // A check error ends the refresh here, so the three lists and the other Show flags keep
        // whatever values they had before.
        if (ConnCheckSharedData.CheckFailedErrorMessage != null)
        {
            ShowCheckFailed = true;
            CheckFailedMessage = ConnCheckSharedData.CheckFailedErrorMessage;
            return;
        }
        
        // Each category is chosen by the two flags, so a result marked as both connectivity and
        // provider-connectivity falls into none of them. Results with an empty Uri are ignored.
        ShowExternalCheckFailed = ConnCheckSharedData.Results.Any(result => !string.IsNullOrEmpty(result.Uri) && !result.IsConnectivity && !result.IsProviderConnectivity && !result.IsSuccess);
        ShowConnectivityCheckFailed = ConnCheckSharedData.Results.Any(result => !string.IsNullOrEmpty(result.Uri) && result.IsConnectivity && !result.IsProviderConnectivity && !result.IsSuccess);
        ShowProviderConnectivityCheckFailed = ConnCheckSharedData.Results.Any(result => !string.IsNullOrEmpty(result.Uri) && !result.IsConnectivity && result.IsProviderConnectivity && !result.IsSuccess);

        ShowCheckFailed = false;
        CheckFailedMessage = ConnCheckSharedData.CheckFailedErrorMessage;
        // Grouping by Uri keeps only the first failure for each Uri. For example, two failed
        // results for the same Uri show as one row.
        Results = ConnCheckSharedData.Results
            .Where(w => !string.IsNullOrEmpty(w.Uri) && !w.IsConnectivity && !w.IsProviderConnectivity && !w.IsSuccess)
            .GroupBy(result => result.Uri)
            .Select(g => g.FirstOrDefault())
            .ToList();
        ConnectivityResults = ConnCheckSharedData.Results
            .Where(w => !string.IsNullOrEmpty(w?.Uri) && w.IsConnectivity && !w.IsProviderConnectivity && !w.IsSuccess)
            .GroupBy(result => result.Uri)
            .Select(x => x.FirstOrDefault())
            .ToList();
        // Provider results are filtered on Name instead of Uri and are not deduplicated, only
        // sorted by Name.
        ProviderConnectivityResults = ConnCheckSharedData.Results
            .Where(w => !string.IsNullOrEmpty(w?.Name) && !w.IsConnectivity && w.IsProviderConnectivity && !w.IsSuccess)
            .OrderBy(r => r.Name)
            .ToList();

        // Only one learn-more link is shown, in this order of priority: external, then
        // connectivity, then provider. For example, if connectivity and provider checks both
        // failed and no external check failed, only the connectivity link shows.
        ShowConnectivityLearnMore = ShowConnectivityCheckFailed && !ShowExternalCheckFailed;
        ShowProviderConnectivityLearnMore = ShowProviderConnectivityCheckFailed
                                            && !ShowConnectivityCheckFailed
                                            && !ShowExternalCheckFailed;
    }
}
