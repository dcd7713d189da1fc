using System;
using System.ComponentModel;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.Windows;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class PolicySaveAsTemplateViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Constructor for PolicySaveAsTemplateViewModel
        /// </summary>
        public PolicySaveAsTemplateViewModel(IUnityContainer container)
        {
            // A child container is used so Dispose releases only what this dialog resolved,
            // leaving the caller's container intact.
            Container = container.CreateChildContainer();
            PropertyBag = new PropertyBag();
            // Changes in the bag are raised again as this model's PropertyChanged so bindings to
            // FilterSetName and FilterSetDescription update; the handler is removed in Dispose.
            PropertyBag.PropertyChanged += PropertyChangedDelegate;

            // Scope and FilterSet are resolved from the child container and must be registered
            // before this constructor runs.
            Scope = Container.Resolve<IScope>();
            FilterSet = Container.Resolve<FilterSet>();

            Title = Strings.Policies_SaveAsTemplateDialogTitle;
            // The fields start with the filter set's current name and description and can then be
            // edited in the dialog.
            FilterSetName = FilterSet.LocalizedName;
            FilterSetDescription = FilterSet.Description;

            HeaderText = Strings.Policies_SaveAsTemplateHeaderText;

            // The command ignores its parameter and has no CanExecute check, so Accept is always
            // enabled.
            AcceptCommand = new RelayCommand(x => SaveTemplate());
            AcceptText = Strings.Policies_SaveAsTemplateSaveButton;
            CancelCommand = new RelayCommand(o => OnCancel());
            CancelText = Strings.Main_CancelButton;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose method to unbind events and remaining objects from the container
        /// </summary>
        public void Dispose()
        {
            // Only the child container is disposed here; the parent container passed in is not.
            Container.Dispose();
            PropertyBag.PropertyChanged -= PropertyChangedDelegate;

            GC.SuppressFinalize(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the container
        /// </summary>
        private IUnityContainer Container { get; set; }

        /// <summary>
        /// Gets or sets PropertyBag
        /// </summary>
        private PropertyBag PropertyBag { get; set; }

        /// <summary>
        /// Gets or sets the Scope
        /// </summary>
        private IScope Scope { get; set; }

        /// <summary>
        /// Gets the FilterSet
        /// </summary>
        public FilterSetBase FilterSet { get; private set; }

        /// <summary>
        /// Gets or sets the name of the FilterSet
        /// </summary>
        public string FilterSetName
        {
            get { return PropertyBag.Get<string>("FilterSetName"); }
            set { PropertyBag.Set<string>("FilterSetName", value); }
        }

        /// <summary>
        /// Gets or sets the FilterSet description
        /// </summary>
        public string FilterSetDescription
        {
            get { return PropertyBag.Get<string>("FilterSetDescription"); }
            set { PropertyBag.Set<string>("FilterSetDescription", value); }
        }

        /// <summary>
        /// Gets the title of the dialog
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the header text of the dialog
        /// </summary>
        public string HeaderText { get; private set; }

        /// <summary>
        /// Gets the AcceptCommand of the dialog.
        /// </summary>
        public ICommand AcceptCommand { get; private set; }

        /// <summary>
        /// Gets the CancelCommand of the dialog
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the text of the accept button
        /// </summary>
        public string AcceptText { get; private set; }

        /// <summary>
        /// Gets the text of the cancel button
        /// </summary>
        public string CancelText { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Saves the template with provided information.
        /// </summary>
        private void SaveTemplate()
        {
            Template template = null;

            try
            {
                var scopeContext = Container.Resolve<IScopeContext>();

                string name = FilterSetName;
                var filterSet = FilterSet;

                Func<Template, CollisionAction> collisionFunction =
                    t =>
                    {
                        string message;
                        CtxMessageBoxButton buttons;
                        CtxMessageBox messageBoxModel;

                        // if template we are trying to overwrite is read-only (system-provided) and we 
                        // are using the read-only template name, we cannot save because it conflicts with 
                        // an internal object - show error message
                        if (t.ReadOnly && FilterSetName == t.Name)
                        {
                            message = Strings.Templates_ImportCollisionInternalNameMessage(t.Name);
                            messageBoxModel = new CtxMessageBox()
                            {
                                Caption = Strings.Policies_SaveAsTemplateDialogTitle,
                                Icon = CtxMessageBoxIcon.Error,
                                Text = message,
                                Buttons = CtxMessageBoxButton.OK
                            };

                            // The error is shown here because returning Fail alone gives the user
                            // no reason.
                            var dialogHost = Container.Resolve<IDialogHost>();
                            dialogHost.ShowDialog(messageBoxModel);

                            // fail because name is conflicting with internal name
                            return CollisionAction.Fail;
                        }

                        // A read-only template cannot be replaced, so only Yes/No is offered
                        // there; replacing is possible only for writable templates.
                        buttons = t.ReadOnly ? CtxMessageBoxButton.YesNo : CtxMessageBoxButton.YesNoCancel;
                        message = t.ReadOnly ?
                            Strings.Templates_ImportCollisionReadOnlyMessage(t.LocalizedName) :
                            Strings.Templates_ImportCollisionMessage(t.LocalizedName);

                        messageBoxModel = new CtxMessageBox()
                        {
                            Caption = Strings.Policies_SaveAsTemplateDialogTitle,
                            Icon = CtxMessageBoxIcon.Warning,
                            Text = message,
                            Buttons = buttons
                        };

                        var innerDialogHost = Container.Resolve<IDialogHost>();
                        innerDialogHost.ShowDialog(messageBoxModel);

                        // unwrap message box to response value
                        if (t.ReadOnly)
                        {
                            // For a read-only collision, Yes means save under an automatically
                            // changed name; No or closing the box stops the save.
                            switch (messageBoxModel.Result)
                            {
                                case CtxMessageBoxResult.Yes:
                                    return CollisionAction.AutoRename;
                                default:
                                    return CollisionAction.Fail;
                            }
                        }

                        // For a writable collision, Yes replaces the existing template, No saves
                        // under an automatically changed name, and Cancel or closing the box stops
                        // the save.
                        switch (messageBoxModel.Result)
                        {
                            case CtxMessageBoxResult.Yes:
                                return CollisionAction.Replace;
                            case CtxMessageBoxResult.No:
                                return CollisionAction.AutoRename;
                            default:
                                return CollisionAction.Fail;
                        }
                    };

                // The callback decides what happens when a template with this name already exists;
                // it may show its own message box before returning.
                template = TemplateManager.Create(name, filterSet, collisionFunction);
            }
            catch (InvalidOperationException e)
            {
                var messageBoxModel = new CtxMessageBox()
                {
                    Caption = Strings.Main_MessageBoxCaption,
                    Icon = CtxMessageBoxIcon.Error,
                    Text = e.Message,
                    Buttons = CtxMessageBoxButton.OK
                };

                var dialogHost = Container.Resolve<IDialogHost>();
                dialogHost.ShowDialog(messageBoxModel);
            }

            // Template stays null when Create threw, so nothing is committed and Accept is not
            // raised.
            if (template != null)
            {
                // Name may differ from what was typed after an auto-rename, so the display name
                // follows the stored Name.
                template.LocalizedName = template.Name;
                // The description comes from the edited field, not from the filter set.
                template.Description = FilterSetDescription;
                // Name and description are set before Commit, and the template list is saved only
                // after the commit.
                template.Commit();

                TemplateManager.LoadTemplates().Save();

                // Accept is raised only after the template has been committed and the list saved.
                OnAccept();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when dialog is accepted
        /// </summary>
        public event EventHandler Accept;

        /// <summary>
        /// Fires the Accept event
        /// </summary>
        private void OnAccept()
        {
            if (Accept != null)
                Accept(this, EventArgs.Empty);
        }

        /// <summary>
        /// Event raised when dialog is canceled
        /// </summary>
        public event EventHandler Cancel;

        /// <summary>
        /// Fires the cancel event
        /// </summary>
        private void OnCancel()
        {
            if (Cancel != null)
                Cancel(this, EventArgs.Empty);
        }

        /// <summary>
        /// Relays the property changed event
        /// </summary>
        private void PropertyChangedDelegate(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Event defined in INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Allows derived classes to give notification when a property value changes.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
