/*
 * A modal editor's view model for the filters of one definition in a filter set. It takes the set
 * and definition from a FilterEditorSetup resolved from the container, and keeps a proxy list in
 * step with the matching filters. Add, edit and remove go through the shared FilterSet, with add
 * and edit running a child dialog. A transaction opened in the constructor is committed by Accept
 * and rolled back by Cancel or by Dispose if still open.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Gui.Images;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Gui.Views;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Windows;
using Obrotro.Presentation.Input;
using Unity;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    public sealed class FilterEditorViewModel : INotifyPropertyChanged, IDisposable
    {
        #region .ctor

        public FilterEditorViewModel(IUnityContainer container)
        {
            Container = container;

            PropertyBag = new PropertyBag();
            // Values kept in the bag are announced to bindings under their own names by forwarding
            // the bag's change events.
            PropertyBag.PropertyChanged += (s, e) => OnPropertyChanged(e.PropertyName);
            // The transaction starts before any edit, so everything the commands do can be
            // committed or undone as one unit.
            Transaction = Transaction.CreateNew();

            var setup = container.Resolve<FilterEditorSetup>();
            FilterSet = setup.FilterSet;
            FilterAttribute = setup.FilterAttribute;
            FilterNodesInternal = new ObservableCollection<FilterEditorViewModelFilterNodeProxy>();
            FilterNodes = new ReadOnlyObservableCollection<FilterEditorViewModelFilterNodeProxy>(FilterNodesInternal);
            UpdateFilterNodes();
            HasSelectedItem = false;

            // The editor counts as new when the set holds no filter of this definition yet, which
            // picks the "new" title and header over the "edit" ones.
            var isNewElement = FilterNodes.Count == 0;
            Title = isNewElement ? Strings.FilterEditor_NewTitle : Strings.FilterEditor_EditTitle;
            HeaderImageId = ImageId.Filter;
            HeaderText = isNewElement ? Strings.FilterEditor_NewHeader(setup.FilterAttribute.LocalizedName) : Strings.FilterEditor_EditHeader(setup.FilterAttribute.LocalizedName);

            InitializeCommands();
        }

        /// <summary>
        /// Accept and Cancel set Transaction to null, so after either one this does nothing. If the
        /// dialog is closed another way, or a commit threw, the open transaction is rolled back
        /// here.
        /// </summary>
        public void Dispose()
        {
            if (Transaction != null)
            {
                Transaction.Rollback();
                Transaction = null;
            }

            GC.SuppressFinalize(this);
        }

        private IUnityContainer Container { get; set; }

        private Transaction Transaction { get; set; }

        private PropertyBag PropertyBag { get; set; }

        #endregion

        #region Properties

        public FilterSet FilterSet { get; private set; }

        public FilterDefinition FilterAttribute { get; private set; }

        public ReadOnlyObservableCollection<FilterEditorViewModelFilterNodeProxy> FilterNodes { get; private set; }

        public string Title { get; private set; }

        public ImageId HeaderImageId { get; private set; }

        public string HeaderText { get; private set; }

        public FilterEditorViewModelFilterNodeProxy SelectedFilterNodeProxy
        {
            get { return PropertyBag.Get<FilterEditorViewModelFilterNodeProxy>("SelectedFilterNodeProxy"); }
            set
            {
                PropertyBag.Set("SelectedFilterNodeProxy", value);
                // The node is stored next to its proxy so SelectedFilterNode and the commands'
                // CanExecute checks read it without unwrapping the proxy.
                PropertyBag.Set("SelectedFilterNode", value == null ? null : value.FilterNode);
                HasSelectedItem = SelectedFilterNode != null;
            }
        }
        private bool _hasSelectedItem;
        public bool HasSelectedItem
        {
            get { return _hasSelectedItem; }
            set
            {
                _hasSelectedItem = value;
                // The event is raised on every assignment, even when the value is unchanged.
                OnPropertyChanged("HasSelectedItem");
            }
        }

        public FilterNode SelectedFilterNode { get { return PropertyBag.Get<FilterNode>("SelectedFilterNode"); } }

        #endregion

        #region Commands

        public ICommand AddCommand { get; private set; }

        public ICommand EditCommand { get; private set; }

        public ICommand RemoveCommand { get; private set; }

        public ICommand AcceptCommand { get; private set; }

        public string AcceptText { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public string CancelText { get; private set; }

        private ObservableCollection<FilterEditorViewModelFilterNodeProxy> FilterNodesInternal { get; set; }

        /// <summary>
        /// Syncs the proxy list with the set's filters of this definition by difference instead of
        /// rebuilding it, so proxies of unchanged nodes and their bindings stay in place. For
        /// example, if the set holds A and B and the proxies wrap B and C, a proxy for A is added
        /// and C's is removed. Single in the removal needs exactly one proxy per node, which holds
        /// because nodes already wrapped are never added again.
        /// </summary>
        private void UpdateFilterNodes()
        {
            var filterSubset = from x in FilterSet.Filters
                               where x.Definition == FilterAttribute
                               select x;
            // Both lists are materialized before FilterNodesInternal changes, because the queries
            // read that collection.
            var newFilters = filterSubset.Except(from x in FilterNodesInternal select x.FilterNode).ToList();
            var oldFilters = (from x in FilterNodesInternal select x.FilterNode).Except(filterSubset).ToList();

            foreach (var newFilter in newFilters)
            {
                FilterNodesInternal.Add(new FilterEditorViewModelFilterNodeProxy(newFilter));
            }
            foreach (var oldFilter in oldFilters)
            {
                var localItem = oldFilter;
                FilterNodesInternal.Remove((from x in FilterNodesInternal
                                            where x.FilterNode == localItem
                                            select x).Single());
            }
        }

        private void InitializeCommands()
        {
            AddCommand = new RelayCommand(o =>
                {
                    // The setup is registered in a child container, so the dialog gets this set
                    // and definition without touching the parent's registrations. The child is
                    // disposed once ShowDialog returns.
                    using (var c = Container.CreateChildContainer())
                    {
                        c.RegisterInstance(new FilterElementEditorSetup(FilterSet, FilterAttribute));
                        c.Resolve<IDialogHost>().ShowDialog(c.Resolve<FilterElementEditorDialog>());
                    }
                    // The set is re-read after the dialog returns to pick up any node it added.
                    UpdateFilterNodes();
                });
            // No resync follows an edit. The list shows changes to an existing node only through
            // the proxy's forwarding of the filter's change events.
            EditCommand = new RelayCommand(o =>
                {
                    using (var c = Container.CreateChildContainer())
                    {
                        c.RegisterInstance(new FilterElementEditorSetup(FilterSet, FilterAttribute, SelectedFilterNode));
                        c.Resolve<IDialogHost>().ShowDialog(c.Resolve<FilterElementEditorDialog>());
                    }
                }, o => SelectedFilterNode != null);
            RemoveCommand = new RelayCommand(o =>
                {
                    FilterSet.Filters.Remove(SelectedFilterNode);
                    UpdateFilterNodes();
                }, o => SelectedFilterNode != null);
            AcceptCommand = new RelayCommand(o =>
                {
                    try
                    {
                        // Transaction is cleared only after a successful commit. If Commit throws,
                        // the error is traced and shown, the editor stays open, and the
                        // transaction stays open for Cancel or Dispose to roll back.
                        Transaction.Commit();
                        Transaction = null;
                        OnAccept();
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.WriteLine(ex);
                        var errorDialog = new CtxMessageBox
                        {
                            Caption = Strings.Main_MessageBoxCaption,
                            Icon = CtxMessageBoxIcon.Error,
                            Text = ex.Message,
                            Buttons = CtxMessageBoxButton.OK,
                        };
                        Container.Resolve<IDialogHost>().ShowDialog(errorDialog);
                    }
                });
            AcceptText = Strings.Main_OKButton;
            CancelCommand = new RelayCommand(o =>
                {
                    // Cancel rolls back all adds, edits and removes made since the editor opened,
                    // then tells the owner to close.
                    Transaction.Rollback();
                    Transaction = null;
                    OnCancel();
                });
            CancelText = Strings.Main_CancelButton;
        }

        #endregion

        #region Events

        public event EventHandler Accept;

        private void OnAccept()
        {
            var handler = Accept;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event EventHandler Cancel;

        private void OnCancel()
        {
            var handler = Cancel;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
