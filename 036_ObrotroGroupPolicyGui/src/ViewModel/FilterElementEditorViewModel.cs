/*
 * Drives a dialog that creates a new filter or edits an existing one, with every change held in a
 * transaction. The constructor reads the FilterElementEditorSetup resolved from the Unity
 * container. Without a FilterNode, it resolves the definition's edit control and takes a fresh
 * filter from that control; with a FilterNode, it hands the node's filter to the edit control.
 * Accept gives a new filter a unique name, adds it to the FilterSet, commits and raises Accept,
 * while Cancel rolls back and raises Cancel. Dispose rolls back anything still uncommitted, and
 * Accept stays disabled while the control reports binding errors.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Images;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.Views.EditControls;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class FilterElementEditorViewModel : IDisposable
    {
        public FilterElementEditorViewModel(IUnityContainer container)
        {
            Container = container;
            // The transaction is committed only by a successful Accept and rolled back by Cancel
            // or Dispose.
            Transaction = Transaction.CreateNew();
            var setup = container.Resolve<FilterElementEditorSetup>();
            FilterSet = setup.FilterSet;
            FilterAttribute = setup.FilterAttribute;
            // A missing node selects create mode, and that choice also decides the title and
            // header text below.
            var isNew = (setup.FilterNode == null);
            if (isNew)
            {
                // In create mode the edit control owns the new filter instance, so the filter is
                // read from the control rather than pushed into it.
                UserControl = (UserControl)container.Resolve(FilterAttribute.EditControl);
                Filter = ((IFilterEdit)UserControl).Filter;
                Filter.Enabled = true;
            }
            else
            {
                FilterNode = setup.FilterNode;
                Filter = FilterNode.Filter;
                // The control comes from the node's own definition, not from FilterAttribute, so
                // an existing filter is always edited with the control matching its definition.
                UserControl = (UserControl)container.Resolve(FilterNode.Definition.EditControl);
                ((IFilterEdit)UserControl).Filter = Filter;
            }
            HostResources.ApplyResourceDictionary(container, UserControl);
            // The validator is only created once the control has loaded, so Validate returns false
            // and Accept stays disabled until then.
            UserControl.Loaded += (s, e) => UserControlBindingValidator = new BindingValidation(UserControl);
            FilterFacade = new BindingFacade<IFilter>(Filter);
            // The mapping is Exclude to 1 and any other mode to 0; a value of 1 sets Exclude and
            // any other value sets Include.
            FilterFacade.AddProperty("ModeIndex", f => (f.Mode == Mode.Exclude) ? 1 : 0, (f, v) => f.Mode = (v == 1) ? Mode.Exclude : Mode.Include);
            Title = isNew ? Strings.FilterElementEditor_NewTitle : Strings.FilterElementEditor_EditTitle;
            HeaderImageId = ImageId.FilterElement;
            HeaderText =
                isNew ?
                Strings.FilterElementEditor_NewHeader(FilterAttribute.LocalizedName) :
                Strings.FilterElementEditor_EditHeader(FilterAttribute.LocalizedName);
            InitializeCommands();
        }

        #region IDisposable implementation

        public void Dispose()
        {
            // A non-null transaction here means neither Accept nor Cancel completed, so the
            // uncommitted edits are discarded.
            if (Transaction != null)
            {
                Transaction.Rollback();
                // The transaction cannot be used any more, so set it to null to raise an exception if 
                // it's used by accident.
                Transaction = null;
            }
            GC.SuppressFinalize(this);
        }

        private IUnityContainer Container { get; set; }
        private Transaction Transaction { get; set; }

        private BindingValidation UserControlBindingValidator { get; set; }

        #endregion

        public FilterSet FilterSet { get; private set; }
        public FilterDefinition FilterAttribute { get; private set; }
        public FilterNode FilterNode { get; private set; }

        public IFilter Filter { get; private set; }
        public BindingFacade<IFilter> FilterFacade { get; private set; }

        public UserControl UserControl { get; private set; }

        #region Commands

        public string Title { get; private set; }
        public ImageId HeaderImageId { get; private set; }
        public string HeaderText { get; private set; }

        public ICommand AcceptCommand { get; private set; }
        public string AcceptText { get; private set; }

        public ICommand CancelCommand { get; private set; }
        public string CancelText { get; private set; }

        private void InitializeCommands()
        {
            AcceptCommand = new RelayCommand(o =>
                {
                    // This check also stops a second Accept from adding the filter twice when an
                    // earlier Add succeeded but the commit failed.
                    if (FilterNode == null && !FilterSet.Filters.Any(x => x.Filter == Filter))
                    {
                        // Apply proposed name
                        var filter = Filter;
                        // There are Count + 1 candidates for Count existing filters, so at least
                        // one candidate is free and First cannot fail. For example, with filters
                        // T0 and T1 for type T, the candidates are T0, T1 and T2, and T2 is
                        // chosen, with names compared case-insensitively.
                        var proposedNames = Enumerable.Range(0, FilterSet.Filters.Count + 1).Select(i => new { i, proposedName = filter.GetType().Name + i });
                        filter.Name =
                            proposedNames
                                .Where(a => !FilterSet.Filters.Any(x => string.Compare(x.Filter.Name, a.proposedName, StringComparison.OrdinalIgnoreCase) == 0))
                                .Select(a => a.proposedName)
                                .First();
                        try
                        {
                            // If Add throws, the message is shown and the handler returns without
                            // committing, so the dialog stays open and the transaction remains
                            // live.
                            FilterSet.Filters.Add(Filter);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex);
                            var messageBox = new Obrotro.Windows.CtxMessageBox
                                {
                                    Caption = Strings.Main_MessageBoxCaption,
                                    Icon = Obrotro.Windows.CtxMessageBoxIcon.Error,
                                    Text = ex.Message,
                                    Buttons = Obrotro.Windows.CtxMessageBoxButton.OK
                                };
                            Container.Resolve<IDialogHost>().ShowDialog(messageBox);
                            return;
                        }
                    }
                    try
                    {
                        // If Commit throws, Transaction keeps its value and Accept is not raised,
                        // so a later Dispose still rolls back.
                        Transaction.Commit();
                        // The transaction cannot be used any more, so set it to null to raise an exception if 
                        // it's used by accident.
                        Transaction = null;
                        OnAccept();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex);
                        var messageBox = new Obrotro.Windows.CtxMessageBox
                            {
                                Caption = Strings.Main_MessageBoxCaption,
                                Icon = Obrotro.Windows.CtxMessageBoxIcon.Error,
                                Text = ex.Message,
                                Buttons = Obrotro.Windows.CtxMessageBoxButton.OK
                            };
                        Container.Resolve<IDialogHost>().ShowDialog(messageBox);
                    }
                },
                o => Validate());
            AcceptText = Strings.Main_OKButton;

            CancelCommand = new RelayCommand(o =>
                {
                    Transaction.Rollback();
                    // The transaction cannot be used any more, so set it to null to raise an exception if 
                    // it's used by accident.
                    Transaction = null;
                    OnCancel();
                });
            CancelText = Strings.Main_CancelButton;
        }

        private bool Validate()
        {
            // Any binding error in the edit control keeps the Accept command disabled.
            return UserControlBindingValidator != null && UserControlBindingValidator.ValidationErrorCount == 0;
        }

        #endregion

        #region Events

        public event EventHandler Accept;
        /// <summary>
        /// This is raised only after a successful commit.
        /// </summary>
        private void OnAccept()
        {
            if (Accept != null)
                Accept(this, EventArgs.Empty);
        }

        public event EventHandler Cancel;
        private void OnCancel()
        {
            if (Cancel != null)
                Cancel(this, EventArgs.Empty);
        }

        #endregion
    }
}
