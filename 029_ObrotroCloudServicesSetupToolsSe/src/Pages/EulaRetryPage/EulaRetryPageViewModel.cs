/*
 * A wizard page whose only usable button is Back, relabelled as Retry, with Next, Finish and
 * Cancel all hidden. Its UpdateAction makes it selectable only while the shared configuration
 * holds terms of service that have not been accepted.
 */
using System.Linq.Expressions;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.Presentation.Controls.PropertyEditors;

namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.EulaRetryPage
{
    public sealed class EulaRetryPageViewModel : PageViewModel
    {
        public EulaRetryPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                ContentFunc = _ => CreatePageContent(),
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                BackButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Resources.RetryButtonText
                },
                FinishButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                CancelButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                UpdateAction = x => x.IsSelectable = IsSelectable()
            };
        }

        private bool IsSelectable()
        {
            var termsOfService = SharedData.Configuration.TermsOfService;
            // With no terms-of-service object the page is never selectable. Otherwise it is
            // selectable exactly while the terms are unaccepted: Accepted = false gives true, and
            // Accepted = true gives false.
            if (termsOfService == null)
            {
                return false;
            }

            return !termsOfService.Accepted;
        }
    }
}
