/*
 * View model for the wizard's closing error page, which shows the distinct messages collected in
 * the shared error list. The page is selectable only while that list has entries. On selection it
 * builds one ErrorItem per unique message and hides the separator after the last one. Only the
 * Finish button is shown, labelled with the close text.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro;
using Obrotro.Presentation.Controls.PropertyEditors;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ErrorPage
{
    public sealed class ErrorPageViewModel : PageViewModel
    {
        public ErrorPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            WizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                ShowFailureIcon = false,
                ContentFunc = _ => CreatePageContent(),
                BackButton = { IsEnabled = false, IsVisible = false },
                NextButton = { IsEnabled = false, IsVisible = false },
                FinishButton =
                {
                    IsEnabled = true,
                    IsVisible = true,
                    Text = Properties.Resources.CloseButtonText
                },
                CancelButton = { IsEnabled = false, IsVisible = false },
                SelectedAction = _ => { ProcessPageSelected(sharedData.ErrorList); },
                UpdateAction = x => { x.IsSelectable = SharedData.ErrorList.Any(); }
            };
            
        }

        public IList<ErrorItem> ErrorItems
        {
            get { return Get(() => ErrorItems); }
            private set { Set(() => ErrorItems, value); }
        }

        public bool ErrorItemsVisible
        {
            get { return Get(() => ErrorItemsVisible); }
            private set { Set(() => ErrorItemsVisible, value); }
        }

        /// <summary>
        /// Always allows cancelling from this page.
        /// </summary>
        protected override bool ProcessCancel()
        {
            return true;
        }

        private void ProcessPageSelected(IList<string> errorList)
        {
            // Duplicates are dropped first, so a message reported twice appears once;
            // ["a","b","a"] builds two items.
            errorList = errorList.Distinct().ToList();
            if (errorList.Any())
            {
                ErrorItems = errorList.Select(x => new ErrorItem(x, true)).ToList();
                // Hides the separator after the final item so none trails the list.
                ErrorItems.Last().IsSeperatorVisible = false;
                ErrorItemsVisible = true;
                
            }
            else
            {
                // An empty list hides the items area and leaves any earlier ErrorItems as they
                // were.
                ErrorItemsVisible = false;
            }
        }
    }
}
