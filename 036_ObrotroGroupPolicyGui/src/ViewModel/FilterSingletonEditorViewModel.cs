using System;
using System.Diagnostics;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.Presentation.Input;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Images;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Unity;
using Obrotro.GroupPolicy.Gui.Resources;


namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// A ViewModel for editing singleton filter elements.
    /// A filter set is a container for multiple filter elements. Unlike
    /// filter sets, which usually contain zero or more elements, singleton
    /// editors always edit exactly one filter element.
    /// This class implements the View-ViewModel part of the Model-View-ViewModel
    /// (MVVM) infrastructure.
    /// </summary>
    public sealed class FilterSingletonEditorViewModel : IDisposable
    {
        /// <summary>
        /// Creates a new ViewModel instance and fills the given filter set with
        /// one of its filter elements deserialized into the respective edit control.
        /// </summary>
        /// <param name="container">the Unity container object.</param>
        public FilterSingletonEditorViewModel(IUnityContainer container)
        {
            // The transaction is opened before the filter is read or changed, so Cancel or Dispose
            // can roll back every edit made in this dialog.
            Container = container;
            // Create a new transaction over the entire view model.
            Transaction = Transaction.CreateNew();
            // Read properties from the overrides.
            var setup = container.Resolve<FilterElementEditorSetup>();
            FilterSet = setup.FilterSet;
            FilterAttribute = setup.FilterAttribute;
            // Search for a matching filter 
            var filterSetCollection = FilterSet.Filters;
            // Only the first filter with this definition is edited. Null means the set has none
            // yet, so the dialog creates a new element.
            FilterNode = filterSetCollection.FirstOrDefault(f => f.Definition == FilterAttribute);
            // In the new case, the edit control supplies its own Filter instance. That instance
            // joins FilterSet only when Accept runs.
            if (FilterNode == null)
            {
                // Setup UI
                var el = container.Resolve(FilterAttribute.EditControl);
                // The control resolved for EditControl must be both a UserControl and an
                // IFilterEdit. Otherwise these casts throw InvalidCastException.
                UserControl = (UserControl)el;
                Filter = ((IFilterEdit)el).Filter;
            }
            else
            {
                // Read existing data
                Filter = FilterNode.Filter;
                // Setup UI
                var control = container.Resolve(FilterNode.Definition.EditControl);
                // In the edit case, the existing filter is pushed into the control, so the control
                // edits the stored object itself.
                UserControl = (UserControl)control;
                ((IFilterEdit)control).Filter = Filter;
            }
            // Enable filter edit. This one most largely affect UI only, but
            // is set for consistency reasoning anyway.
            Filter.Enabled = true;
            // Rewrite UI elements
            HostResources.ApplyResourceDictionary(container, UserControl);
            // Determine UserControl's BindingValidation instance
            UserControl.Loaded += (s, e) =>
            {
                // The validator exists only once the control has loaded. Until then Validate
                // returns false and Accept stays disabled. Each Loaded event replaces the
                // validator.
                UserControlBindingValidator = new BindingValidation(UserControl);
            };
            // Create a relaying controller
            FilterFacade = new BindingFacade<IFilter>(Filter);
            // ModeIndex 1 means Include and 0 means any other mode. Writing 1 sets Include, and
            // any other value sets Exclude. For example, writing 0 sets Exclude.
            FilterFacade.AddProperty(
                "ModeIndex",
                f => (f.Mode == Mode.Include) ? 1 : 0,
                (f, v) => f.Mode = (v == 1) ? Mode.Include : Mode.Exclude);
            // Create captions and labels
            Title           = FilterNode == null ? Strings.FilterEditor_NewTitle : Strings.FilterEditor_EditTitle;
            HeaderImageId = ImageId.FilterElement;
            HeaderText      = FilterNode == null ? Strings.FilterEditor_NewHeader(FilterAttribute.LocalizedName) : Strings.FilterEditor_EditHeader(FilterAttribute.LocalizedName);
            // Create commands
            InitializeCommands();
        }

        /// <summary>
        /// Cleans up resources
        /// </summary>
        public void Dispose()
        {
            // After Accept or Cancel the transaction is null, so disposing the dialog does not
            // roll it back a second time. Disposing without either one rolls all edits back.
            if (Transaction != null)
            {
                // Roll back transactions
                Transaction.Rollback();
                // Set to null just in case the dispatcher would recycle
                // this object at a later time.
                Transaction = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets the application's Unity container.
        /// An application-wide dependency injection container. This container can
        /// be used for resolving all sorts of control or model classes.
        /// </summary>
        IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets the ViewModel's Transaction instance.
        /// </summary>
        Transaction Transaction { get; set; }

        /// <summary>
        /// Gets/sets a BindingValidation instance that monitors validation
        /// status of the hosted UserControl's BindingGroup.
        /// </summary>
        BindingValidation UserControlBindingValidator { get; set; }

        /// <summary>
        /// Get the FilterSet containing the filter data.
        /// </summary>
        public FilterSet FilterSet { get; private set; }
        /// <summary>
        /// Gets the Filter implementor containing data displayed in the Edit control.
        /// </summary>
        public IFilter Filter { get; private set; }
        /// <summary>
        /// Gets the BindingFacade bridge object that provide support for binding the Filter's properties
        /// onto an IFilterEdit interface in XAML.
        /// </summary>
        public BindingFacade<IFilter> FilterFacade { get; private set; }
        /// <summary>
        /// Gets the edit control used for editing the Filter data.
        /// </summary>
        public UserControl UserControl { get; private set; }
        /// <summary>
        /// Gets the title of a filter element edit dialog.
        /// </summary>
        public string Title { get; private set; }
        /// <summary>
        /// Gets the filter element edit dialog's header image.
        /// </summary>
        public ImageId HeaderImageId { get; private set; }
        /// <summary>
        /// Gets a textual description for a dialog header.
        /// </summary>
        public string HeaderText { get; private set; }
        /// <summary>
        /// Gets the attribute that accompanies the filter implementor.
        /// </summary>
        public FilterDefinition FilterAttribute { get; private set; }
        /// <summary>
        /// Gets the matching filter node relating to the filter this ViewModel represents.
        /// </summary>
        public FilterNode FilterNode { get; private set; }
        /// <summary>
        /// Gets the command bound to a ViewModel's Accept command.
        /// </summary>
        public ICommand AcceptCommand { get; private set; }
        /// <summary>
        /// Gets the label caption for the AcceptCommand in situations where a label caption needs to exist.
        /// </summary>
        public string AcceptText { get; private set; }
        /// <summary>
        /// Gets the command bound to a ViewModel's Cancel command.
        /// </summary>
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// Gets the caption for the Cancel command.
        /// </summary>
        public string CancelText { get; private set; }

        /// <summary>
        /// Initializes all ViewModel commands as well as their accompanying (bound) captions.
        /// </summary>
        private void InitializeCommands()
        {
            AcceptCommand = new RelayCommand(
                o =>
                {
                    // A new filter gets the name of its type plus the lowest free index, compared
                    // case-insensitively. Count + 1 candidates are tried and at most Count can be
                    // taken, so First always finds one. For example, if XFilter0 and XFilter1
                    // exist, the new name is XFilter2.
                    if (FilterNode == null)
                    {
                        // No matching filter node yet: choose a unique name for the new filter.
                        Filter.Name = Enumerable.Range(0, FilterSet.Filters.Count + 1)
                            .Select(i => new { i, proposedName = Filter.GetType().Name + i })
                            .Where(a => !FilterSet.Filters.Any(x => string.Compare(x.Filter.Name, a.proposedName, StringComparison.OrdinalIgnoreCase) == 0))
                            .Select(a => a.proposedName).First();
                        // Transactionally add a match to the filter set
                        try
                        {
                            // If Add throws, the error is shown and Accept returns without
                            // committing. The transaction stays open and the dialog stays up.
                            FilterSet.Filters.Add(Filter);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);

                            var msgbox = new Obrotro.Windows.CtxMessageBox
                            {
                                Caption = Strings.Main_MessageBoxCaption,
                                Icon = Obrotro.Windows.CtxMessageBoxIcon.Error,
                                Text = ex.Message,
                                Buttons = Obrotro.Windows.CtxMessageBoxButton.OK
                            };

                            var dlgbox = Container.Resolve<IDialogHost>();
                            dlgbox.ShowDialog(msgbox);

                            return;
                        }
                    }
                    // Don't bother the user. Add the match right away.
                    try
                    {
                        // Transaction is cleared only after Commit succeeds. If Commit throws, the
                        // transaction remains and Accept is not raised.
                        Transaction.Commit();
                        Transaction = null;
                        OnAccept();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);

                        var msgbox = new Obrotro.Windows.CtxMessageBox
                        {
                            Caption = Strings.Main_MessageBoxCaption,
                            Icon = Obrotro.Windows.CtxMessageBoxIcon.Error,
                            Text = ex.Message,
                            Buttons = Obrotro.Windows.CtxMessageBoxButton.OK
                        };

                        var dlgbox = Container.Resolve<IDialogHost>();
                        dlgbox.ShowDialog(msgbox);
                    }
                },
                o => Validate());
            AcceptText = Strings.Main_OKButton;
            
            // Clearing Transaction here keeps Dispose from rolling back again.
            CancelCommand = new RelayCommand(
                o =>
                {
                    // Roll all changes back.
                    Transaction.Rollback();
                    Transaction = null;
                    OnCancel();
                });
            CancelText = Strings.Main_CancelButton;
        }

        /// <summary>
        /// Validates the contents of the ViewModel.
        /// </summary>
        /// <returns>true if the ViewModel is validated</returns>
        private bool Validate()
        {
            return UserControlBindingValidator != null &&
                UserControlBindingValidator.ValidationErrorCount == 0;
        }

        /// <summary>
        /// An EventHandler implementation for ViewModel.Accept events.
        /// </summary>
        public event EventHandler Accept;

        /// <summary>
        /// Triggers the ViewModel.Accept event.
        /// </summary>
        void OnAccept()
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a NullReferenceException.
            var acceptef = Accept;
            if (acceptef != null)
            {
                acceptef(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An EventHandler implementation for ViewModel.Cancel events.
        /// </summary>
        public event EventHandler Cancel;

        /// <summary>
        /// Triggers the ViewModel.Cancel event.
        /// </summary>
        void OnCancel()
        {
            var cancelef = Cancel;
            if (cancelef != null)
            {
                cancelef(this, EventArgs.Empty);
            }
        }
    }
}
