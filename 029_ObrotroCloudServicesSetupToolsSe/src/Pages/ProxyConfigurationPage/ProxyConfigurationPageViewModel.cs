namespace Obrotro.CloudServices.SetupTools.Setup.UI.Pages.ProxyConfigurationPage
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;

    using Obrotro.CloudServices.AgentFoundation.Common.Models;
    using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.ProxyManager;
    using Obrotro.CloudServices.SetupTools.Setup.UI.MessageBox;
    using Obrotro.CloudServices.SetupTools.UI;

    using Obrotro.Presentation.Controls.PropertyEditors;
    using Obrotro.Presentation.Input;

    using Properties;

    /// <summary>
    /// Represents the model for ProxyConfigurationPageViewModel class.
    /// </summary>
    public class ProxyConfigurationPageViewModel : PageViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The title of the window
        /// </summary>
        private static readonly string Title = Resources.Proxy_Configuration_Title;

        // We need to define the background and border hexadecimal values for yellow and red to change dynmically.
        private const string WarningColor = "#FEF1E8";
        /// <summary>
        /// These strings are handed as they are to BorderColor and ValidationColor, so they must
        /// stay in "#RRGGBB" form.
        /// </summary>
        private const string WarningBorder = "#CA5E1A";
        private const string ErrorColor = "#FCE4E4";
        private const string ErrorBorder = "#A61116";

        /// <summary>
        /// The proxy manager
        /// </summary>
        private readonly ProxyManager _proxyManager;

        /// <summary>
        /// The IP address
        /// </summary>
        private string _ipAddress;

        /// <summary>
        /// The bypass list
        /// </summary>
        private string _bypassList;

        /// <summary>
        /// The border color
        /// </summary>
        private string _borderColor;

        /// <summary>
        /// The display warning icon
        /// </summary>
        private bool _displayWarningIcon;

        /// <summary>
        /// The display error icon
        /// </summary>
        private bool _displayErrorIcon;

        /// <summary>
        /// The validation message
        /// </summary>
        private string _validationMessage;

        /// <summary>
        /// The validation color
        /// </summary>
        private string _validationColor;

        /// <summary>
        /// The validation error
        /// </summary>
        private bool _validationError;

        /// <summary>
        /// The enums for each type of error to determine how the buttons will display.
        /// </summary>
        private enum ErrorType
        {
            /// <summary>
            /// None selects the light grey default in both colour lookups. Warning and Error select
            /// the hex constants.
            /// </summary>
            None,
            Warning,
            Error
        }

        /// <summary>
        /// Gets or sets the on clear proxy.
        /// </summary>
        /// <value>
        /// On clear proxy.
        /// </value>
        public ICommand OnClearProxy { get; set; }

        /// <summary>
        /// Gets or sets the on cancel.
        /// </summary>
        /// <value>
        /// On cancel.
        /// </value>
        public ICommand OnCancel { get; set; }

        /// <summary>
        /// Gets or sets the on save.
        /// </summary>
        /// <value>
        /// On save.
        /// </value>
        public ICommand OnSave { get; set; }

        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        /// <value>
        /// The IP address.
        /// </value>
        public string IpAddress
        {
            get { return _ipAddress; }

            set
            {
                _ipAddress = value;
                // Validation is refreshed before the change is raised. It only clears the state
                // when the new value is non-empty, so typing an address removes an earlier
                // warning, while setting an empty value leaves any warning or error on screen.
                this.UpdateValidation();
                this.OnPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Gets or sets the bypass list.
        /// </summary>
        /// <value>
        /// The bypass list.
        /// </value>
        public string BypassList
        {
            get { return _bypassList; }

            set
            {
                _bypassList = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the validation message.
        /// </summary>
        /// <value>
        /// The validation message.
        /// </value>
        public string ValidationMessage
        {
            get { return _validationMessage; }

            set
            {
                _validationMessage = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [display warning icon].
        /// </summary>
        /// <value>
        /// <c>true</c> if [display warning icon]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayWarningIcon
        {
            get { return _displayWarningIcon; }

            set
            {
                _displayWarningIcon = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [validation error].
        /// </summary>
        /// <value>
        /// <c>true</c> if [validation error]; otherwise, <c>false</c>.
        /// </value>
        public bool ValidationError
        {
            get { return _validationError; }

            set
            {
                _validationError = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [display error icon].
        /// </summary>
        /// <value>
        /// <c>true</c> if [display error icon]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayErrorIcon
        {
            get { return _displayErrorIcon; }

            set
            {
                _displayErrorIcon = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the color of the validation.
        /// </summary>
        /// <value>
        /// The color of the validation.
        /// </value>
        public string ValidationColor
        {
            get { return _validationColor; }

            set
            {
                _validationColor = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        public string BorderColor
        { 
            get { return _borderColor; }              

            set
            {
                _borderColor = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// This stays false until a clear has been verified by reading the proxy again. Later
        /// failures reset it to false.
        /// </summary>
        private bool _showClearSuccess;
        public bool ShowClearSuccess
        {
            get { return _showClearSuccess; }

            set
            {
                _showClearSuccess = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event to indicate that a changed occurred on the specified property.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the changed property. If not specified this is derived from the calling property.
        /// </param>
        /// <seealso cref="PropertyChanged"/>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing. The name comes from the
            // calling member unless one is passed.
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyConfigurationPageViewModel"/> class.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        public ProxyConfigurationPageViewModel(MainViewModelSharedData sharedData)
            : base(sharedData)
        {
            // All standard wizard buttons are hidden and disabled. The page's own Save and Cancel
            // commands drive navigation by calling NextButton.Execute.
            this.WizardPage = new WizardPage
            {
                Name = this.GetType().Name,
                Title = this.GetType().Name,
                BackButton =
                {
                    IsEnabled = false, 
                    IsVisible = false
                },
                NextButton =
                {
                    IsEnabled = false,
                    IsVisible = false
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
                IsNavigationPaneVisible = false,
                ContentFunc = x => new ProxyConfiguration.ProxyConfigurationPageView
                {
                    DataContext = this, 
                    Focusable   = true
                },
                UpdateAction = me =>
                {                    
                    // Selectability follows ConfigureProxy. Cancel and UpdateStatus both set it to
                    // false, which takes the page out of the wizard until the flag is set again.
                    me.IsSelectable = sharedData.SharedConnectivityData.ConfigureProxy;
                },
                SelectedAction = me => this.UpdateStatus(sharedData),               
            };

            // SelectedAction and the commands only use this field when they run, not while the
            // page is built. Creating it after WizardPage is therefore enough.
            _proxyManager = new ProxyManager();

            // On Cancel, navigate to the next screen in the UI.
            this.OnCancel = new SimpleCommand(() =>
            {
                // The flag is cleared before moving on, so any later UpdateAction sees false and
                // does not select this page again.
                sharedData.SharedConnectivityData.ConfigureProxy = false;
                this.WizardPage.NextButton.Execute();
            });

            this.OnClearProxy = new SimpleCommand(this.ClearProxy);

            this.OnSave = new SimpleCommand(this.SaveProxy);

            // Starts with no success banner until a clear has been confirmed.
            this.ShowClearSuccess = false;
        }

        /// <summary>
        /// Saves the proxy.
        /// </summary>
        private void SaveProxy()
        {
            try
            {
                // An empty address is rejected inline and SetProxy is never reached. BypassList
                // may be null or empty and is passed through unchanged.
                if (string.IsNullOrEmpty(this.IpAddress))
                {
                    this.DisplayWarning(Resources.Proxy_Validation);
                    return;
                }

                // Sets the proxy and validates whether the proxy is applied.
                if (_proxyManager.SetProxy(this.IpAddress, this.BypassList))
                {
                    // The wizard moves on only when the dialog reports true. Otherwise the page
                    // stays open with the saved proxy.
                    if (this.ShowSuccessDialog(Resources.Proxy_Success))
                    {
                        this.WizardPage.NextButton.Execute();
                    }
                }
                else
                {
                    // A false result from SetProxy is shown inline with error colours. Exceptions
                    // are shown in a dialog instead.
                    this.DisplayError(Resources.Proxy_Error);
                }
            }
            catch (Exception e)
            {
                // Any exception from SetProxy or the dialog ends up here. The inline validation
                // state is left as it was.
                this.ShowErrorDialog(e.Message);
            }   
        }

        /// <summary>
        /// Displays a warning message and updates the form.
        /// </summary>
        /// <param name="message">The message.</param>
        private void DisplayWarning(string message)
        {
            // Both icon flags are set, so only one icon is visible at a time. Each setter raises
            // its own change notification.
            this.ValidationMessage = message;
            this.BorderColor = this.GetBorderColor(ErrorType.Warning);
            this.ValidationError = true;
            this.DisplayWarningIcon = true;
            this.DisplayErrorIcon = false;
            this.ValidationColor = this.GetBackgroundColor(ErrorType.Warning);
            this.BorderColor = this.GetBorderColor(ErrorType.Warning);
        }

        /// <summary>
        /// Displays an error message and updates the form.
        /// </summary>
        /// <param name="message">The message.</param>
        private void DisplayError(string message)
        {
            // This mirrors DisplayWarning with error colours, and the warning icon is switched
            // off.
            this.ValidationMessage = message;
            this.BorderColor = this.GetBorderColor(ErrorType.Error);
            this.ValidationError = true;
            this.DisplayErrorIcon = true;
            this.DisplayWarningIcon = false;
            this.ValidationColor = this.GetBackgroundColor(ErrorType.Error);
            this.BorderColor = this.GetBorderColor(ErrorType.Error);
        }

        /// <summary>
        /// Determines when the IP address has been set and removes the validation border.
        /// </summary>
        private void UpdateValidation()
        {
            if (!string.IsNullOrEmpty(this.IpAddress))
            {
                this.BorderColor = this.GetBorderColor(ErrorType.None);
                this.ValidationColor = this.GetBackgroundColor(ErrorType.None);
                this.DisplayWarningIcon = false;
                this.DisplayErrorIcon = false;
                this.ValidationMessage = string.Empty;
                this.ValidationError = false;
            }
        }

        /// <summary>
        /// Clears the proxy.
        /// </summary>
        private void ClearProxy()
        {
            try
            {
                // Calls the bootstrapper to show the message dialog
                if (!this.ShowYesNoDialog(Resources.Proxy_Clear_Warning))
                {
                    return;
                }

                // If user presses Yes, the proxy will be cleared.                               
                _proxyManager.ClearProxy();

                // The proxy is read again after clearing, so success is shown only when nothing is
                // configured any more. Otherwise the fields keep their values and no message is
                // shown.
                if (_proxyManager.RetrieveProxy().IsProxyConfigured)
                {
                    ShowClearSuccess = false;
                }
                else
                {
                    // Setting an empty address does not clear validation, because UpdateValidation
                    // only acts on non-empty values.
                    this.IpAddress = string.Empty;
                    this.BypassList = string.Empty;

                    ShowClearSuccess = true;   
                }
            }
            catch (Exception e)
            {
                // The success banner is hidden before the error dialog, so both are never shown
                // together.
                ShowClearSuccess = false;

                this.ShowErrorDialog(e.Message);
            }
        }

        /// <summary>
        /// Updates the status.
        /// </summary>
        /// <param name="sharedData">The shared data.</param>
        private void UpdateStatus(MainViewModelSharedData sharedData)
        {
            // The flag is cleared on every visit. The page stays selectable only while something
            // sets ConfigureProxy to true again, so it appears once per request.
            sharedData.SharedConnectivityData.ConfigureProxy = false;
            var proxyModel = _proxyManager.RetrieveProxy();

            // This goes through the IpAddress setter and may clear validation. When ProxyServers
            // is null or empty, nothing is cleared there, so the reset below is needed to start
            // each visit with no warning.
            this.IpAddress = proxyModel.ProxyServers;
            this.BypassList = proxyModel.BypassList;

            // These assignments repeat UpdateValidation's reset without its non-empty condition,
            // so they always run.
            this.BorderColor = this.GetBorderColor(ErrorType.None);
            this.ValidationColor = this.GetBackgroundColor(ErrorType.None);
            this.DisplayWarningIcon = false;
            this.DisplayErrorIcon = false;
            this.ValidationMessage = string.Empty;
            this.ValidationError = false;
        }

        /// <summary>
        /// A method for creating the error dialog and calling the bootstrapper to popup the footer dialog.
        /// </summary>
        private void ShowErrorDialog(string message)
        {
            // Create the SetupDialogWindow to popup and inform the user of the error
            var dialog = new SetupDialogWindowModel
            {
                Caption = Title,
                Text = message,
                Icon = MessageDialogIcon.None,
                Buttons = MessageDialogButton.Ok
            };

            // Calls the bootstrapper to show the pop up using the ShowDialog method
            this.SharedData.DialogHost.ShowDialog(dialog);
        }

        /// <summary>
        /// A method for creating the success dialog and calling the bootstrapper to popup the footer dialog.
        /// </summary>
        private bool ShowSuccessDialog(string message)
        {
            // Create the SetupDialogWindow to popup and inform the user of the results of setting the proxy
            var dialog = new SetupDialogWindowModel
            {
                Caption = Title,
                Text = message,
                Icon = MessageDialogIcon.Information,
                Buttons = MessageDialogButton.Ok
            };

            // Calls the bootstrapper to show the pop up using the ShowDialog method
            return this.SharedData.DialogHost.ShowDialog(dialog);
        }

        /// <summary>
        /// A method for showing the yes/no clear proxy message, called from the clear proxy button.
        /// </summary>
        /// <returns>true if user presses yes to confirm the clear proxy action</returns>
        private bool ShowYesNoDialog(string message)
        {
            // Create the SetupDialogWindow to popup and ask the user to confirm clearing the proxy
            var dialog = new SetupDialogWindowModel
            {
                Caption = Title,
                Text = message,
                Icon = MessageDialogIcon.Question,
                Buttons = MessageDialogButton.YesNo
            };

            // Returns true only when the user confirms with Yes. ClearProxy returns early
            // otherwise, and the proxy is left untouched.
            return this.SharedData.DialogHost.ShowDialog(dialog);
        }

        /// <summary>
        /// Gets the color of the border.
        /// </summary>
        /// <param name="errorType">Type of the error.</param>
        /// <returns>The color of the border</returns>
        private string GetBorderColor(ErrorType errorType)
        { string borderColor;

            switch (errorType)
            {
                case ErrorType.Warning:
                    borderColor = WarningBorder;
                    break;
                case ErrorType.Error:
                    borderColor = ErrorBorder;
                    break;
                default:
                    // FromArgb over ToArgb removes the known-colour name. ToHtml then returns the
                    // hex form "#D3D3D3" rather than "LightGray", which matches the hex constants
                    // above.
                    borderColor = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(System.Drawing.Color.LightGray.ToArgb()));
                    break;
            }

            return borderColor;
        }

        /// <summary>
        /// Gets the color of the background.
        /// </summary>
        /// <param name="errorType">Type of the error.</param>
        /// <returns>The color of the background</returns>
        private string GetBackgroundColor(ErrorType errorType)
        {
            string backgroundColor;

            switch (errorType)
            {
                case ErrorType.Warning:
                    backgroundColor = WarningColor;
                    break;
                case ErrorType.Error:
                    backgroundColor = ErrorColor;
                    break;
                default:
                    // Uses the same conversion as the border, so the None state gives "#D3D3D3"
                    // for the background too.
                    backgroundColor = System.Drawing.ColorTranslator.ToHtml(System.Drawing.Color.FromArgb(System.Drawing.Color.LightGray.ToArgb()));
                    break;
            }

            return backgroundColor;
        }
    } 
}
