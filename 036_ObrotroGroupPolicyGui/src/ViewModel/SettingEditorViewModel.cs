/*
 * Drives the dialog that edits one policy setting: it resolves a SettingEditorSetup from the Unity
 * container, puts the setting into edit mode inside a new transaction, and builds the setting's
 * own editor control in a separate container that can inject other settings' data objects.
 * UseDefaultValue lives in a PropertyBag whose change events pass through OnPropertyChanged, which
 * calls Update to switch the setting between Disabled and Enabled and to enable or disable the
 * editor control. AcceptCommand saves the control's change, commits the setting and the
 * transaction, then raises Accept. CancelCommand and Dispose roll the transaction back instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Gui.Images;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Windows;
using Obrotro.Presentation.Input;
using Unity.Builder;
using Unity.Extension;
using Unity;
using Unity.Strategies;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// Represents the view model for the setting editor.
    /// </summary>
    public sealed class SettingEditorViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// A provider of dialogs.
        /// </summary>
        private readonly IDialogHost _dialogHost;

        /// <summary>
        /// Initializes a new instance of the SettingEditorViewModel class.
        /// </summary>
        /// <param name="container">The container in which the view model is registered.</param>
        public SettingEditorViewModel(IUnityContainer container)
        {
            Container = container;
            _dialogHost = container.Resolve<IDialogHost>();

            // Bag changes are relayed so that setting UseDefaultValue, even during construction,
            // runs Update and then notifies bindings.
            PropertyBag = new PropertyBag();
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            // Opened before BeginEdit; Accept commits it, while Cancel and Dispose roll it back.
            Transaction = Transaction.CreateNew();

            // Resolve and initialize
            var setup = Container.Resolve<SettingEditorSetup>();
            FilterSet = setup.FilterSet;
            // Setting holds what BeginEdit returns, and the later edits, state changes and Commit
            // all go to that object.
            Setting = setup.Setting.BeginEdit();
            SettingFacade = new BindingFacade<SettingInstance>(Setting);

            // A setting in the Inherit state has no local value yet, so the dialog treats it as
            // new and picks an initial state below.
            var isNewSetting = Setting.State == State.Inherit;

            // The default-value option exists only when the data object exposes a property named
            // Value or Values, looked up through TypeDescriptor rather than plain reflection.
            var valueProperties =
                TypeDescriptor.GetProperties(Setting.DataObject);
            CanUseDefaultValue =
                valueProperties["Value"] != null ||
                valueProperties["Values"] != null;

            // Example: with no Value or Values property and a metadata default of "false", a new
            // setting starts Disabled; a default of "true", a default bool.TryParse rejects, or a
            // data object with Value all lead to Enabled.
            if (isNewSetting)
            {
                bool defaultEnabled;
                if (!CanUseDefaultValue &&
                    bool.TryParse(Setting.Definition.Metadata["default"], out defaultEnabled) &&
                    !defaultEnabled)
                {
                    // For disabled new settings on backends that always need a value, like the file system and INI file backends,
                    // use a disabled local setting instead of a disabled inherited filter
                    Setting.State = State.Disabled;
                }
                else
                {
                    Setting.State = State.Enabled;
                }
            }

            Title = isNewSetting ? Strings.SettingEditor_NewTitle : Strings.SettingEditor_EditTitle;
            HeaderImageId = ImageId.Setting;
            HeaderText = Setting.Definition.DisplayName;
            // The option starts on only for a setting that can use a default and is already
            // Disabled, so a new setting whose state was just set to Enabled opens with it off.
            UseDefaultValue = CanUseDefaultValue && Setting.State == State.Disabled;

            // The validator is created only once the control has loaded, so until then Validate
            // fails unless the default value is in use.
            UserControl = GetEditorView();
            HostResources.ApplyResourceDictionary(container, UserControl);
            SettingFacade.AddProperty("SettingControl", UserControl);
            UserControl.Loaded += (s, e) => UserControlBindingValidator = new BindingValidation(UserControl);

            InitializeCommands();
            // Called explicitly so that Setting.State and IsSettingControlEnabled are set even if
            // assigning UseDefaultValue above raised no change event.
            Update();
        }

        /// <summary>
        /// Gets the view associated with the selected setting.
        /// </summary>
        /// <returns>The view associated with the selected setting.</returns>
        private UserControl GetEditorView()
        {
            // A new container rather than a child of Container, so the editor control's
            // constructor sees only the registrations below plus the extension, which hands it
            // other settings' data objects by their setting type.
            var editorSettingFacade = new UnityContainer();
            editorSettingFacade.AddExtension(new DataObjectResolutionExtension(FilterSet.Settings.Values));

            editorSettingFacade.RegisterInstance(
                Setting.DataObject.GetType(),
                Setting.DataObject);

            editorSettingFacade.RegisterInstance(
                Container.Resolve<IDialogHost>());

            editorSettingFacade.RegisterInstance(
                "HostContext",
                Container.Resolve<IDictionary<string, object>>("hostContext"));

            editorSettingFacade.RegisterInstance(
                "VisibleVersions",
                Container.Resolve<IScopeContext>().VisibleVersions);

            // The same data object is registered a second time as object, so a constructor asking
            // for object gets it as well as one asking for the concrete type.
            editorSettingFacade.RegisterInstance<object>(Setting.DataObject);

            editorSettingFacade.RegisterInstance(
                Setting.Definition.StringTables);

            editorSettingFacade.RegisterInstance(
                Setting.Definition.Metadata);

            // The definition's EditControlType is built here and must be a UserControl; any other
            // type makes the cast throw InvalidCastException.
            return (UserControl)editorSettingFacade.Resolve(Setting.Definition.EditControlType);
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Transaction is still set only if neither Accept nor Cancel has run, so closing the
            // dialog without a decision discards the edit.
            if (Transaction != null)
            {
                Transaction.Rollback();
                Transaction = null;
            }

            GC.SuppressFinalize(this);
        }

        #endregion

        private IUnityContainer Container { get; set; }
        private PropertyBag PropertyBag { get; set; }
        private Transaction Transaction { get; set; }
        private UserControl UserControl { get; set; }
        private BindingValidation UserControlBindingValidator { get; set; }

        public FilterSetBase FilterSet { get; private set; }
        public SettingInstance Setting { get; private set; }
        public BindingFacade<SettingInstance> SettingFacade { get; private set; }
        public string Title { get; private set; }
        public ImageId HeaderImageId { get; private set; }
        public string HeaderText { get; private set; }
        public bool CanUseDefaultValue { get; private set; }

        public bool UseDefaultValue
        {
            get { return PropertyBag.Get<bool>("UseDefaultValue"); }
            set { PropertyBag.Set("UseDefaultValue", value); }
        }

        public bool IsSettingControlEnabled
        {
            get { return PropertyBag.Get<bool>("IsSettingControlEnabled"); }
            private set { PropertyBag.Set("IsSettingControlEnabled", value); }
        }

        public ICommand AcceptCommand { get; private set; }
        public string AcceptText { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public string CancelText { get; private set; }

        private void InitializeCommands()
        {
            // Order matters: the control's data context saves first so its values reach the data
            // object, then the setting and the transaction commit, and Transaction is cleared so a
            // later Dispose does not roll back.
            AcceptCommand = new RelayCommand(o =>
            {
                try
                {
                    var commitChange = UserControl.DataContext as ICommitChange;
                    if (commitChange != null)
                    {
                        commitChange.SaveChange();
                    }
                    Setting.Commit();
                    Transaction.Commit();
                    Transaction = null;
                    OnAccept();
                }
                catch (Exception ex)
                {
                    // On any failure the error is traced and shown in a message box; Accept is not
                    // raised and the dialog stays open.
                    Trace.WriteLine(ex);
                    var message = new CtxMessageBox()
                    {
                        Caption = Strings.Main_MessageBoxCaption,
                        Icon = CtxMessageBoxIcon.ErrorCrit,
                        Text = ex.Message,
                        Buttons = CtxMessageBoxButton.OK,
                    };
                    _dialogHost.ShowDialog(message);
                }
            }, o => Validate());
            AcceptText = Strings.Main_OKButton;

            CancelCommand = new RelayCommand(o =>
            {
                // Cleared after rolling back so that Dispose does not roll the same transaction
                // back a second time.
                Transaction.Rollback();
                Transaction = null;
                OnCancel();
            });
            CancelText = Strings.Main_CancelButton;
        }

        private bool Validate()
        {
            // && binds tighter than ||, so this is true when the default value is in use, or when
            // the loaded control reports zero binding errors; before Loaded with the option off it
            // is false.
            return CanUseDefaultValue && UseDefaultValue ||
                UserControlBindingValidator != null && UserControlBindingValidator.ValidationErrorCount == 0;
        }

        /// <summary>
        /// Occurs when the user accepts the setting.
        /// </summary>
        public event EventHandler Accept;

        private void OnAccept()
        {
            if (Accept != null)
            {
                Accept(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the user cancels the edit.
        /// </summary>
        public event EventHandler Cancel;

        private void OnCancel()
        {
            if (Cancel != null)
            {
                Cancel(this, EventArgs.Empty);
            }
        }

        #region Model updater

        private void Update()
        {
            // Only settings that can use a default have their state driven here; for the rest, the
            // state chosen in the constructor stays.
            if (CanUseDefaultValue)
            {
                Setting.State = UseDefaultValue ?
                    State.Disabled :
                    State.Enabled;
            }

            IsSettingControlEnabled = !UseDefaultValue;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Update runs before subscribers hear of UseDefaultValue, so they already see matching
            // Setting.State and IsSettingControlEnabled values.
            if (name == "UseDefaultValue")
            {
                Update();
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        /// <summary>
        /// Wires up setting instances to constructors in the GUI.
        /// </summary>
        private class DataObjectResolutionExtension : UnityContainerExtension
        {
            private readonly IEnumerable<SettingInstance> _settings;

            /// <summary>
            /// Initializes a new instance of the DataObjectResolutionExtension class.
            /// </summary>
            /// <param name="settings">The settings.</param>
            public DataObjectResolutionExtension(IEnumerable<SettingInstance> settings)
            {
                _settings = settings;
            }

            protected override void Initialize()
            {
                // Added at PreCreation so the strategy can supply an existing object before Unity
                // tries to run a constructor.
                Context.Strategies.Add(new DataObjectStrategy(_settings), UnityBuildStage.PreCreation);
            }

            /// <summary>
            /// The build strategy of the extension (Unity 5 keeps strategies apart from extensions).
            /// </summary>
            private sealed class DataObjectStrategy : BuilderStrategy
            {
                private readonly IEnumerable<SettingInstance> _settings;

                public DataObjectStrategy(IEnumerable<SettingInstance> settings)
                {
                    _settings = settings;
                }

                public override void PreBuildUp(ref BuilderContext context)
                {
                    var type = context.Type;
                    // Compares the requested type with each setting's SettingType by exact
                    // equality, and the first match wins; on a match its data object is returned
                    // as is and the build stops, otherwise normal construction goes on.
                    var settingInstance = _settings.FirstOrDefault(s => s.Definition.SettingType == type);
                    if (settingInstance != null)
                    {
                        context.Existing = settingInstance.DataObject;
                        context.BuildComplete = true;
                    }
                }
            }
        }
    }
}
