using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

#region

using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages;
using Obrotro.CloudServices.SetupTools.Setup.UI.Pages.CustomerPage;
using Obrotro.CloudServices.SetupTools.Setup.UI.Utilities;
using Obrotro.CloudServices.SetupTools.UI;
using Obrotro.CloudServices.SetupTools.Setup.UI.Properties;
using Obrotro.CloudServices.SetupTools;

using Obrotro.Presentation.Controls.PropertyEditors;
using Obrotro.Presentation.Input;

#endregion

namespace Obrotro.CloudServices.SetupTools.Setup.UI.NewUI.CustomerSelectPage
{
    /// <summary>
    ///     Customer selection ViewModel.
    /// </summary>
    public sealed class CustomerSelectPageViewModel : PageViewModel
    {
        private ObservableCollection<LocationItem> _locations = null;
        private ObservableCollection<CustomerItem> _customers = null;
        private IList<CustomerItem> _customersReadOnly = null;

        public CustomerSelectPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            // Wizard Page
            var wizardPage = new WizardPage
            {
                Name = GetType().Name,
                Title = GetType().Name,
                BackButton =
                {
                    IsEnabled = false,
                    IsVisible = false
                },
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = true,
                    Text = Resources.InstallButtonText
                },
                IsNavigationPaneVisible = false,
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

                ContentFunc = x => CreatePageContent(),
                PreviewNextFuncAsync = x => ProcessNext(),
                SelectedAction = _ =>
                {
                    UpdateStatus(sharedData);
                },
                UpdateAction = x =>
                {
                    // The page is selectable only if discovered customers were returned from the CC
                    x.IsSelectable = SharedData.SharedConnectivityData.CustomerSelect && SharedData.Configuration.DiscoveredCustomers.Any() && string.IsNullOrEmpty(SharedData.Configuration.SelectedLocationId);
                }
            };

            WizardPage = wizardPage;

            InstallBeginClickCommand = new SimpleCommand(() =>
            {
                WizardPage.NextButton.Execute();
            });
            BackButtonClickCommand = new SimpleCommand(() =>
            {
                SharedData.SharedConnectivityData.CustomerSelect = false;
                SharedData.SharedConnectivityData.AuthPage = true;
                WizardPage.BackButton.Execute();
            });
        }


        /// <summary>
        /// Builds fresh collections each time the page is shown. Customers is read through
        /// _customersReadOnly, which is replaced here, so the binding sees the new list only after
        /// a property change. SelectedCustomerName is always null at this point because the new
        /// list is empty.
        /// </summary>
        private void UpdateStatus(MainViewModelSharedData sharedData)
        {
            _customers = new ObservableCollection<CustomerItem>();
            _locations = new ObservableCollection<LocationItem>();
            _customersReadOnly = new ReadOnlyObservableCollection<CustomerItem>(_customers);
            Locations = new ReadOnlyObservableCollection<LocationItem>(_locations);

            SelectedCustomerName = _customersReadOnly.FirstOrDefault();
            IsSelectCustomer = true;
            IsSelectLocation = false;
            ShowErrorMessage = false;
        }

        /// <summary>
        /// Populate list of customers from discovered customers
        /// </summary>
        public void RefreshCustomers()
        {
            // The list is refilled in place, so the bound read-only wrapper stays valid.
            _customers.Clear();

            if (SharedData.Configuration.DiscoveredCustomers.Any())
            {
                foreach (var customer in SharedData.Configuration.DiscoveredCustomers)
                {
                    _customers.Add(new CustomerItem
                    {
                        Id = customer.CustomerName,
                        Name = customer.CustomerDisplayName,
                        OrgId = customer.OrgId,
                        ServiceProfile = customer.ServiceProfile,
                        Geo = customer.Geo,
                        FullAccess = customer.FullAccess
                    });
                }
            }

            //after pass or refresh, select first customer by default
            SelectedCustomerName = _customersReadOnly.FirstOrDefault();

            //hide combo box if only one customer; show labels instead
            if (_customers.Count <= 1)
            {
                IsSelectCustomer = false;
            }
        }

        /// <summary>
        /// Once user picks a customer, populate list of locations for that customer
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RefreshLocation()
        {
            // Clears the old state and disables Install before any early return, so a failed
            // lookup never leaves the previous customer's location selectable.
            _locations.Clear();
            DisableNext();
            SelectedLocation = null;
            ShowErrorMessage = false;

            // Returns false with an empty location list when there is no customer to query.
            if (!SharedData.Configuration.DiscoveredCustomers.Any() || SelectedCustomerName == null)
                return false;

            //use SelectedCustomerName to find id through DiscoveredCustomer
            IList<LocationData> discoveredLocations = await new ServiceHelper(SharedData.InstallationManager, SharedData.ApplicationId)
                .GetLocations(SelectedCustomerName.Id, SelectedCustomerName.Geo);

            // An empty result ends the refresh silently. ShowErrorMessage stays false, so the user
            // only sees an empty list.
            if (discoveredLocations == null || !discoveredLocations.Any())
                return false;

            //Display red error if user does not have full access to the customer account
            if (!SelectedCustomerName.FullAccess)
            {
                ShowErrorMessage = true;
                return false;
            }

            // Stored only for a customer with full access.
            SharedData.Configuration.DiscoveredLocations = discoveredLocations;

            foreach (LocationData location in discoveredLocations)
            {
                _locations.Add(new LocationItem { Id = location.LocationId, Name = location.LocationName });
            }

            //if only one location, hide the location combo box and autoselect the location
            if (_locations.Count == 1)
            {
                IsSelectLocation = false;
                // Setting SelectedLocation raises the view's SelectionChanged, which enables
                // Install.
                SelectedLocation = _locations.First();
            }

            //if there are several locations but only one customer,
            // then autoselect the first location
            else
            {
                IsSelectLocation = true;
                // With several locations and several customers, nothing is preselected and Install
                // stays disabled until the user picks one.
                if (SharedData.Configuration.DiscoveredCustomers.Count == 1)
                    SelectedLocation = _locations.First();
            }

            return true;
        }

        /// <summary>
        /// Disable controls to prevent clicking when refreshing location list
        /// </summary>
        public void DisableControls()
        {
            // Focus is cleared along with the controls and restored afterwards, so keyboard input
            // cannot reach a disabled combo box.
            IsCustomersFocused = false;
            IsCustomersEnabled = false;
            IsLocationsEnabled = false;
        }

        /// <summary>
        /// Enable controls once locations have been refreshed
        /// </summary>
        public void EnableControls()
        {
            IsLocationsEnabled = true;
            IsCustomersEnabled = true;
            IsCustomersFocused = true;
        }

        /// <summary>
        /// Disable next button until location is populated
        /// </summary>
        public void DisableNext()
        {
            WizardPage.NextButton.IsEnabled = false;
        }

        /// <summary>
        /// Enable next once location has been selected
        /// </summary>
        public void EnableNext()
        {
            WizardPage.NextButton.IsEnabled = true;
        }

        /// <summary>
        /// Process next button click
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ProcessNext()
        {
            try
            {
                // The page is locked while saving and fetching. On an exception these two flags
                // are restored in the catch.
                WizardPage.IsEnabled = false;
                WizardPage.IsProgress = true;

                // A null SelectedCustomerName throws here, and the catch reports it in a dialog.
                // SelectedLocation may be null, so a null id can be stored.
                SharedData.Configuration.SelectedCustomerName = SelectedCustomerName.Id;
                SharedData.Configuration.SelectedCustomerOrgId = SelectedCustomerName.OrgId;
                SharedData.Configuration.SelectedServiceProfile = SelectedCustomerName.ServiceProfile;
                SharedData.Configuration.SelectedLocationId = SelectedLocation?.Id;

                SharedPropertyManager sharedPropertyManager = new SharedPropertyManager(SharedData.ApplicationId);
                var properties = sharedPropertyManager.Load();

                // The current selection replaces any customer and location already in the saved
                // properties, so they match the geo the template below is built from.
                properties["CustomerName"] = SharedData.Configuration.SelectedCustomerName;
                properties["CustomerOrgId"] = SharedData.Configuration.SelectedCustomerOrgId;
                properties["ServiceProfileName"] = SharedData.Configuration.SelectedServiceProfile;
                properties["Location"] = SharedData.Configuration.SelectedLocationId;

                // The template is derived from the selected customer's geo and the loaded
                // properties.
                properties["ServiceAddressFormat"] = CwsDefaults.GetGeoServiceTemplate(SelectedCustomerName.Geo, properties);

                // Properties are saved before the terms of service are fetched. A failed fetch
                // still leaves the selection persisted.
                sharedPropertyManager.Save(properties);

                // The terms must be present in the configuration before the wizard moves on, so
                // this is awaited inside the try.
                await GetTermsOfService(SelectedCustomerName.Id);

                WizardPage.IsEnabled = true;
                WizardPage.IsProgress = false;
                return true;
            }
            catch (System.Exception ex)
            {
                // Any failure stops navigation and shows only the exception message.
                WizardPage.IsEnabled = true;
                WizardPage.IsProgress = false;
                var setupDialog = new SetupDialogWindowModel()
                {
                    Caption = "Exception",
                    Text = ex.Message,
                    Icon = MessageDialogIcon.None,
                    Buttons = MessageDialogButton.Ok
                };
                SharedData.DialogHost.ShowDialog(setupDialog);
                return false;
            }
        }

        /// <summary>
        /// Get Terms of service
        /// </summary>
        private async Task GetTermsOfService(string customerId)
        {
            // A new helper is created for each call, matching the one used by RefreshLocation.
            ServiceHelper objService = new ServiceHelper(SharedData.InstallationManager, SharedData.ApplicationId);
            //get terms of service. wait for response.
            TermsOfServiceData termsOfService = await objService.GetTermsOfService(customerId);
            SharedData.Configuration.TermsOfService = termsOfService;
        }

        #region View Properties

        /// <summary>
        ///     Selected customer
        /// </summary>
        public CustomerItem SelectedCustomerName { get { return Get(() => SelectedCustomerName); } set { Set(() => SelectedCustomerName, value); } }

        /// <summary>
        /// Hides customer combobox when theres only one customer
        /// </summary>
        public bool IsSelectCustomer { get { return Get(() => IsSelectCustomer); } set { Set(() => IsSelectCustomer, value); } }

        /// <summary>
        /// Hides locaiton combobox when theres only one location
        /// </summary>
        public bool IsSelectLocation { get { return Get(() => IsSelectLocation); } set { Set(() => IsSelectLocation, value); } }

        /// <summary>
        ///     Selected location
        /// </summary>
        public LocationItem SelectedLocation { get { return Get(() => SelectedLocation); } set { Set(() => SelectedLocation, value); } }

        public bool IsCustomersEnabled { get { return Get(() => IsCustomersEnabled); } set { Set(() => IsCustomersEnabled, value); } }

        public bool IsCustomersFocused { get { return Get(() => IsCustomersFocused); } set { Set(() => IsCustomersFocused, value); } }

        public bool IsLocationsEnabled { get { return Get(() => IsLocationsEnabled); } set { Set(() => IsLocationsEnabled, value); } }

        public bool ShowErrorMessage { get { return Get(() => ShowErrorMessage); } set { Set(() => ShowErrorMessage, value); } }

        public IList<CustomerItem> Customers { get { return _customersReadOnly; } }

        public IList<LocationItem> Locations { get; set; }

        public ICommand InstallBeginClickCommand { get; set; }

        public ICommand BackButtonClickCommand { get; set; }

        #endregion
    }
}
