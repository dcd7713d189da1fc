using Obrotro.Presentation.Controls.PropertyEditors;
using PageViewModel = Obrotro.CloudServices.SetupTools.Setup.UI.Pages.PageViewModel;

namespace Obrotro.CloudServices.ConnectivityCheck.Shared.UI.Pages;

/// <summary>
/// Testing page of the connectivity check: runs the checks each time it is shown and moves on to the results page when
/// any failed. Back from the results page shows the last outcome again without a new run.
/// </summary>
public class TestingConnectivityViewModel : PageViewModel
{
    public TestingConnectivityViewModel(ConnectivityCheckSharedData connCheckShared)
        : base((Obrotro.CloudServices.SetupTools.Setup.UI.MainViewModelSharedData)null)
    {
        ConnCheckSharedData = connCheckShared;
        ConnectivityCheckManager = new ConnectivityCheckManager(connCheckShared);

        ActivityText = !connCheckShared.IsStandalone
            ? Resources.TestingConnectivityPage_ActivityText
            : connCheckShared.AsService
                ? Resources.TestingConnectivityPage_ActivityText_Service
                : Resources.TestingConnectivityPage_ActivityText_User;

        WizardPage = new WizardPage
        {
            Name = GetType().Name,
            Title = GetType().Name,
            IsNavigationPaneVisible = false,
            ContentFunc = _ => CreatePageContent(),
            BackButton = { IsEnabled = false, IsVisible = false },
            NextButton = { IsEnabled = false, IsVisible = !connCheckShared.IsStandalone },
            FinishButton = { IsEnabled = false, IsVisible = connCheckShared.IsStandalone, Text = Resources.CloseButtonText },
            SelectedAction = _ => RunChecks()
        };
    }

    private ConnectivityCheckSharedData ConnCheckSharedData { get; }

    public ConnectivityCheckManager ConnectivityCheckManager { get; }

    public string ActivityText { get => Get(() => ActivityText); private set => Set(() => ActivityText, value); }

    public bool IsRunning { get => Get(() => IsRunning); private set => Set(() => IsRunning, value); }

    public bool IsSuccess { get => Get(() => IsSuccess); private set => Set(() => IsSuccess, value); }

    protected override bool ProcessCancel()
    {
        return true;
    }

    private async void RunChecks()
    {
        var sharedConnectivityData = ConnCheckSharedData.SharedConnectivityData;
        var showResultDirectly = sharedConnectivityData.ShowResultDirectly && ConnectivityCheckManager.HasBeenRun;
        sharedConnectivityData.ShowResultDirectly = false;

        WizardPage.NextButton.IsEnabled = false;
        WizardPage.FinishButton.IsEnabled = false;
        IsSuccess = false;
        IsRunning = !showResultDirectly;

        var isSuccess = showResultDirectly
            ? sharedConnectivityData.CheckStatus
            : await ConnectivityCheckManager.TestConnectivity();

        IsRunning = false;
        IsSuccess = isSuccess;
        WizardPage.NextButton.IsEnabled = true;
        WizardPage.FinishButton.IsEnabled = true;

        if (showResultDirectly)
        {
            return;
        }

        // The results page is selectable only while ShowErrors is set (or, as a service, on any failure). On success the
        // standalone tool stays here to be closed; the setup wizard goes on to its next page.
        sharedConnectivityData.ShowErrors = !isSuccess;
        if (!isSuccess || !ConnCheckSharedData.IsStandalone)
        {
            await WizardPage.NextButton.Execute();
        }
    }
}
