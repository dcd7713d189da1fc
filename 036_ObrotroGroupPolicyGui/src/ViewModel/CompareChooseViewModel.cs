/*
 * Backs a dialog in which the user ticks templates and policies to compare. The constructor loads
 * the templates and wraps them, along with the policy filter sets, in sorted CheckedFilterSet
 * lists. Outside GPEdit it uses every template and both the user and computer scopes; inside
 * GPEdit it uses only templates sharing the resolved scope's phase. It then re-ticks earlier
 * choices held in the CompareChooseSetup and shows both lists as one grouped collection view.
 * OnAccept writes the ticked sets and ShowDefaults back into that setup and raises Accept only
 * when at least two items would be compared. Property values live in a PropertyBag whose change
 * events are re-raised as this object's PropertyChanged.
 */
using Obrotro.Collections;
using Obrotro.Console.CommonControls.DialogHost;
using Obrotro.GroupPolicy.DataModel;
using Obrotro.GroupPolicy.DataModel.Templates;
using Obrotro.GroupPolicy.Gui.Resources;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.Windows;
using Obrotro.Presentation.Input;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace Obrotro.GroupPolicy.Gui.ViewModel
{
    /// <summary>
    /// The ViewModel for the dialog that chooses the templates and policies to compare
    /// </summary>
    public sealed class CompareChooseViewModel : INotifyPropertyChanged, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Create a new ViewModel
        /// </summary>
        /// <param name="container">The unity container that describes the object and its dependencies</param>
        public CompareChooseViewModel(IUnityContainer container)
        {
            // A child container keeps this dialog's resolutions apart from the parent; it is
            // disposed in Dispose.
            Container = container.CreateChildContainer();
            PropertyBag = new PropertyBag();
            // Hooked before any bag-backed property is set, so later changes are forwarded;
            // Dispose removes the handler.
            PropertyBag.PropertyChanged += PropertyChangedDelegate;
            Scope = Container.Resolve<IScope>();
            TemplateScope = TemplateManager.LoadTemplates();
            var context = Container.Resolve<IScopeContext>();
            // Items are grouped by their Category text, so templates and policies fall under
            // separate headers.
            ItemsCollectionViewSource = new CollectionViewSource() { GroupDescriptions = { new PropertyGroupDescription() { PropertyName = "Category" } } };
            string compString = Container.Resolve<HostResources>().ComputerPhaseTextShort;
            List<CheckedFilterSet> templatesInternal, policiesInternal;
            if (!context.IsRunningInGPEdit)
            {
                // Every wrapper gets the full template count for its group header, e.g. 5
                // templates give each item a count of 5.
                templatesInternal = TemplateScope.Templates.Select(tem => new CheckedFilterSet(tem, compString, TemplateScope.Templates.Count)).OrderBy(cfs => cfs.Name).ToList();
                var userScope = Container.Resolve<Scope>("userScope");
                var compScope = Container.Resolve<Scope>("computerScope");
                // User and computer filter sets share one list, and the count is their combined
                // total, e.g. 3 user plus 2 computer gives 5.
                policiesInternal = userScope.FilterSets.Concat(compScope.FilterSets).Select(pol => new CheckedFilterSet(pol, compString, userScope.FilterSets.Concat(compScope.FilterSets).Count())).OrderBy(cfs => cfs.Name).ToList();
            }
            else
            {
                var policyScope = Container.Resolve<Scope>();
                // Phase is combined bitwise: a template is kept when it shares at least one phase
                // bit with the policy scope. The count is taken from the same filter so the header
                // matches the number of items listed.
                int templatesInPhase = TemplateScope.Templates.Where(t => (t.Phase & policyScope.Phase) != Phase.None).Count();
                templatesInternal = TemplateScope.Templates.Where(tem => (tem.Phase & policyScope.Phase) != Phase.None).Select(tem => new CheckedFilterSet(tem, compString, templatesInPhase)).OrderBy(cfs => cfs.Name).ToList();
                policiesInternal = policyScope.FilterSets.Select(pol => new CheckedFilterSet(pol, compString, policyScope.FilterSets.Count)).OrderBy(cfs => cfs.Name).ToList();
            }
            // The internal lists stay mutable for Dispose, while the public properties are
            // read-only wrappers over the same lists, so clearing one empties the other.
            TemplatesInternal = templatesInternal;
            TemplatesList = templatesInternal.AsReadOnly();
            PoliciesInternal = policiesInternal;
            PoliciesList = policiesInternal.AsReadOnly();

            // Dialog titles
            Title = Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogTitle;
            HeaderText = Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogHeader;
            AcceptCommand = new RelayCommand((o) => OnAccept());
            AcceptText = Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogButton;
            CancelCommand = new RelayCommand((o) => OnCancel());
            CancelText = Obrotro.GroupPolicy.Gui.Resources.Strings.Main_CancelButton;

            // Restore the selection held in the setup
            var setup = Container.Resolve<CompareChooseSetup>();
            // Restoring ShowDefaults goes through the PropertyBag like any later change.
            ShowDefaults = setup.ShowDefaults;
            if (setup.FilterSets != null)
            {
                foreach (var fs in setup.FilterSets)
                {
                    // A saved set matches only on both name and runtime type, so a template and a
                    // policy with the same name are not confused. Saved sets with no match are
                    // ignored.
                    var cfs = TemplatesList.Concat(PoliciesList).FirstOrDefault(x => x.FilterSet.Name == fs.Name && x.FilterSet.GetType() == fs.GetType());
                    if (cfs != null)
                        cfs.IsChecked = true;
                }
            }

            // Called after the saved ticks are restored, so the view is built over the final
            // lists.
            UpdateCollectionView();
        }

        #endregion Constructors

        /// <summary>
        /// Points the view source at the concatenation of templates and then policies, and
        /// publishes the resulting view through the PropertyBag so bindings hear of it.
        /// </summary>
        private void UpdateCollectionView()
        {
            ItemsCollectionViewSource.Source = TemplatesList.Concat(PoliciesList);
            ItemsCollectionView = ItemsCollectionViewSource.View;
        }

        #region Dispose

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            // Empties the lists first, then disposes the child container, then unhooks the bag
            // handler.
            TemplatesInternal.Clear();
            PoliciesInternal.Clear();
            Container.Dispose();
            PropertyBag.PropertyChanged -= PropertyChangedDelegate;
            GC.SuppressFinalize(this);
        }

        #endregion Dispose

        #region Contained Properties

        private IUnityContainer Container { get; set; }
        private CollectionViewSource ItemsCollectionViewSource { get; set; }
        private PropertyBag PropertyBag { get; set; }
        private IScope Scope { get; set; }
        private TemplateScope TemplateScope { get; set; }

        #endregion Contained Properties

        #region The Filter Sets

        public FilterSetBase FilterSet { get; private set; }
        public IList<CheckedFilterSet> TemplatesList { get; private set; }
        private IList<CheckedFilterSet> TemplatesInternal { get; set; }
        public IList<CheckedFilterSet> PoliciesList { get; private set; }
        private IList<CheckedFilterSet> PoliciesInternal { get; set; }

        public class CheckedFilterSet
        {
            /// <summary>
            /// The count is used only to build the Category header text.
            /// </summary>
            public CheckedFilterSet(FilterSetBase fs, string compString, int count)
            {
                FilterSet = fs;
                var asTemplate = fs as Template;
                Name = fs.LocalizedName;
                // The kind is decided by the runtime type: a Template goes to the templates group,
                // and anything else goes to the policies group.
                Category = asTemplate != null ? Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogTemplatesGroup(count) : Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogPoliciesGroup(count);
                IsChecked = false;
            }
            public FilterSetBase FilterSet { get; set; }
            public bool IsChecked { get; set; }
            public string Name { get; set; }
            public string Category { get; set; }
        }

        public ICollectionView ItemsCollectionView
        {
            get
            {
                // Kept in the PropertyBag under its own name, so the forwarded change event
                // carries the name bindings expect.
                return PropertyBag.Get<ICollectionView>("ItemsCollectionView");
            }

            private set
            {
                PropertyBag.Set("ItemsCollectionView", value);
            }
        }

        #endregion The Filter Sets

        #region Scope-related properties

        /// <summary>
        /// Whether defaults is turned on
        /// </summary>
        public bool ShowDefaults
        {
            get
            {
                // Besides filtering, a true value counts as one extra item toward the two-item
                // minimum checked in OnAccept.
                return PropertyBag.Get<bool>("ShowDefaults");
            }
            set
            {
                PropertyBag.Set("ShowDefaults", value);
            }
        }

        #endregion Scope-related properties

        #region Commands

        public string Title { get; private set; }

        public string HeaderText { get; private set; }

        /// <summary>
        /// Gets the accept command.
        /// </summary>
        public ICommand AcceptCommand { get; private set; }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        public string AcceptText { get; private set; }
        public string CancelText { get; private set; }

        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Raised only from OnAccept and only after the two-item check passes.
        /// </summary>
        public event EventHandler Accept;

        /// <summary>
        /// OnAccept;
        /// </summary>
        private void OnAccept()
        {
            var setup = Container.Resolve<CompareChooseSetup>();
            setup.ShowDefaults = ShowDefaults;
            if (setup.FilterSets != null)
            {
                // The previous selection is dropped before the new one is stored. If both lists
                // are empty, FilterSets stays null.
                setup.FilterSets.Clear();
                setup.FilterSets = null;
            }
            if (TemplatesList.Concat(PoliciesList).Count() > 0)
            {
                setup.FilterSets = TemplatesList.Concat(PoliciesList).Where(cfs => cfs.IsChecked == true).Select(cfs => cfs.FilterSet).ToList();
            }
            // For example, one ticked set with ShowDefaults on gives 1 + 1 = 2 and passes. One
            // ticked set with ShowDefaults off gives 1, so a message is shown and Accept is not
            // raised. The setup keeps the values already written above either way.
            if ((setup.FilterSets == null ? 0 : setup.FilterSets.Count()) + (setup.ShowDefaults ? 1 : 0) < 2)
            {
                CtxMessageBox msgBox = new CtxMessageBox()
                {
                    Caption = Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogTitle,
                    Icon = CtxMessageBoxIcon.Information,
                    Text = Obrotro.GroupPolicy.Gui.Resources.Strings.TemplatesCompare_CompareTemplatesDialogError,
                    Buttons = CtxMessageBoxButton.OK,
                };
                // The message box is shown through the dialog host resolved from the container,
                // and then the method returns.
                Container.Resolve<IDialogHost>().ShowDialog(msgBox);
                return;
            }

            // The null check covers the case where no handler is attached.
            if (Accept != null)
                Accept(this, EventArgs.Empty);
        }

        public event EventHandler Cancel;

        /// <summary>
        /// OnCancel;
        /// </summary>
        private void OnCancel()
        {
            // Cancel performs no validation and writes nothing to the setup; it only notifies
            // listeners.
            if (Cancel != null)
                Cancel(this, EventArgs.Empty);
        }

        #endregion Commands

        #region INotifyPropertyChanged

        /// <summary>
        /// INotifyPropertyChanged,  redirects Property changes to your observers through here
        /// </summary>
        /// <param name="s">The Property that changed</param>
        /// <param name="e">The args detailing the property that was changed</param>
        private void PropertyChangedDelegate(object s, PropertyChangedEventArgs e)
        {
            // Re-raises the bag's change under the same property name, with this view model as the
            // sender.
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Gets called when a property is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets called when a property is changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied locally, so removing it between the null check and the call
            // cannot cause a null invocation.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
