using Obrotro.Presentation.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// Represents the property editor.
    /// </summary>
    public abstract class PropertyEditor : ObservableBase
    {
        PropertyEditorPage selectedPage;
        int selectedPageIndex;

        /// <summary>
        /// Derived classes must set PageType, AllButtons and DefaultButtons and then call
        /// SetInitializationComplete; until then button and default-button updates do nothing.
        /// </summary>
        protected internal PropertyEditor()
        {
            IsEnabled = true;
            IsNavigationPaneVisible = true;
            IsOrientationPaneVisible = true;
            IsChromeVisible = true;

            // Both views start as the same empty array so Update and SelectPage(int) work before
            // any pages are set; SelectPage(0) on the empty list throws because Count is 0.
            Pages = PageList = Array.Empty<PropertyEditorPage>();
            selectedPageIndex = -1;

            SelectPageCommand = new SimpleCommand<PropertyEditorPage>(x => SelectPage(x));
            // The default button is chosen only while the navigation pane is visible, so toggling
            // the pane must recompute it.
            WhenPropertyChanges(() => IsNavigationPaneVisible, _ => { UpdateDefaultButton(); UpdateBasicProperties(); });
            WhenPropertyChanges(() => IsOrientationPaneVisible, _ => UpdateBasicProperties());
            WhenPropertyChanges(() => IsChromeVisible, _ => UpdateBasicProperties());
            WhenPropertyChanges(() => IsEnabled, _ => UpdateBasicProperties());
            WhenPropertyChanges(() => IsProgress, _ => UpdateBasicProperties());
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            Update();
            // Selects the first selectable page, or clears the selection when none is selectable
            // or the list is empty.
            SelectPage(PageList.FirstOrDefault(x => x.IsSelectable));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the property editor is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the property editor is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return Get(() => IsEnabled); }
            set { Set(() => IsEnabled, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the progress indicator is displayed on the property editor.
        /// </summary>
        /// <value>
        /// <c>true</c> if the progress indicator is displayed; otherwise, <c>false</c>.
        /// </value>
        public bool IsProgress
        {
            get { return Get(() => IsProgress); }
            set { Set(() => IsProgress, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the navigation pane is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the navigation pane is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsNavigationPaneVisible
        {
            get { return Get(() => IsNavigationPaneVisible); }
            set { Set(() => IsNavigationPaneVisible, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the orientation pane is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the orientation pane is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsOrientationPaneVisible
        {
            get { return Get(() => IsOrientationPaneVisible); }
            set { Set(() => IsOrientationPaneVisible, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the chrome is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the chrome is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsChromeVisible
        {
            get { return Get(() => IsChromeVisible); }
            set { Set(() => IsChromeVisible, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the property editor is actually enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the property editor is actually enabled; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsEnabled
        {
            get { return Get(() => ActualIsEnabled); }
            private set { Set(() => ActualIsEnabled, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the progress indicator is displayed on the property editor.
        /// </summary>
        /// <value>
        /// <c>true</c> if the progress indicator is displayed; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsProgress
        {
            get { return Get(() => ActualIsProgress); }
            private set { Set(() => ActualIsProgress, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the navigation pane is actually visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the navigation pane is actually visible; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsNavigationPaneVisible
        {
            get { return Get(() => ActualIsNavigationPaneVisible); }
            private set { Set(() => ActualIsNavigationPaneVisible, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the orientation pane is actually visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the orientation pane is actually visible; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsOrientationPaneVisible
        {
            get { return Get(() => ActualIsOrientationPaneVisible); }
            private set { Set(() => ActualIsOrientationPaneVisible, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the chrome is actually visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the chrome is actually visible; otherwise, <c>false</c>.
        /// </value>
        public bool ActualIsChromeVisible
        {
            get { return Get(() => ActualIsChromeVisible); }
            private set { Set(() => ActualIsChromeVisible, value); }
        }

        /// <summary>
        /// Initializes the pages of this property editor.
        /// </summary>
        /// <param name="pages">The pages.</param>
        /// <exception cref="ArgumentNullException"><paramref name="pages"/> is <see langword="null"/>.</exception>
        public void InitializePages(IEnumerable<PropertyEditorPage> pages)
        {
            if (pages == null)
                throw new ArgumentNullException(nameof(pages));

            // Copies the sequence once so later changes to the caller's collection never reach
            // Pages or PageList.
            var newPages = pages.ToList().AsReadOnly();

            // New pages are claimed before the old ones are released, so an invalid new page
            // throws while the current selection and owners stay unchanged.
            SetOwner(newPages, this);

            if (Pages != null)
            {
                // The old page is deselected before its owner is cleared, so its deselect
                // callbacks still run while it is owned; a vetoed deselect still clears the
                // selection here and the pages are replaced anyway.
                if (!SelectPage(null) && selectedPage != null)
                {
                    selectedPage.IsSelected = false;
                    selectedPage = null;
                    selectedPageIndex = -1;
                    RaisePropertyChanged(() => SelectedPage);
                    RaisePropertyChanged(() => SelectedPageIndex);
                    UpdateBasicProperties();
                }
                SetOwner(PageList, null);
            }

            Pages = newPages;
            PageList = newPages;

            // Pages refresh before the change notifications are raised, so listeners see updated
            // page state.
            Update();

            RaisePropertyChanged(() => Pages);
            RaisePropertyChanged(() => PageList);
        }

        /// <summary>
        /// Gets the pages of this property editor.
        /// </summary>
        /// <value>
        /// The pages of this property editor.
        /// </value>
        public IEnumerable<PropertyEditorPage> Pages { get; private set; }

        /// <summary>
        /// Gets a reference to the pages of this property editor.
        /// </summary>
        /// <value>
        /// A reference to the pages of this property editor.
        /// </value>
        public IList<PropertyEditorPage> PageList { get; private set; }

        /// <summary>
        /// Gets the selected page.
        /// </summary>
        /// <value>
        /// The selected page.
        /// </value>
        public PropertyEditorPage SelectedPage => selectedPage;

        /// <summary>
        /// Gets the index of the selected page.
        /// </summary>
        /// <value>
        /// The index of the selected page.
        /// </value>
        public int SelectedPageIndex => selectedPageIndex;

        /// <summary>
        /// Sets the selected page.
        /// </summary>
        /// <param name="pageIndex">The index of the page to set as selected.</param>
        /// <returns><see langword="true" /> if the selected page was set; otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="pageIndex"/> is less than -1 or greater than or equal to <see cref="PageList"/>.Count.</exception>
        public bool SelectPage(int pageIndex)
        {
            // -1 is accepted and means no selection, matching the initial selectedPageIndex.
            if (pageIndex < -1 || pageIndex >= PageList.Count)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));

            var page = (pageIndex == -1) ? null : PageList[pageIndex];
            return SelectPageInternal(page, pageIndex);
        }

        /// <summary>
        /// Sets the selected page.
        /// </summary>
        /// <param name="page">The page to set as selected.</param>
        /// <returns><see langword="true" /> if the selected page was set; otherwise, <see langword="false" />.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="page"/> is not in <see cref="PageList"/>.</exception>
        public bool SelectPage(PropertyEditorPage page)
        {
            // A null page maps to index -1 and clears the selection.
            var pageIndex = (page == null) ? -1 : PageList.IndexOf(page);

            if (page != null && pageIndex == -1)
                throw new ArgumentOutOfRangeException(nameof(page));

            return SelectPageInternal(page, pageIndex);
        }

        /// <summary>
        /// Gets a command that selects a specified page.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public System.Windows.Input.ICommand SelectPageCommand { get; }

        /// <summary>
        /// Updates this property editor.
        /// </summary>
        public void Update()
        {
            foreach (var page in Pages)
                page.Update();

            UpdateButtons();
        }

        /// <summary>
        /// Gets a button with a specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>The button.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="id"/> is not a valid <see cref="PropertyEditorButtonId"/> value.</exception>
        public PropertyEditorButton GetButton(PropertyEditorButtonId id)
        {
            // SingleOrDefault throws if two buttons share an Id, so identifiers must be unique in
            // AllButtons.
            var button = AllButtons.SingleOrDefault(x => x.Id == id);
                
            if (button == null)
                throw new ArgumentOutOfRangeException(nameof(id));

            return button;
        }

        protected Type PageType { get; set; }

        protected IEnumerable<PropertyEditorButton> AllButtons { get; set; }

        protected IEnumerable<PropertyEditorButton> DefaultButtons { get; set; }

        protected void SetInitializationComplete()
        {
            if (IsInitializationComplete)
                throw new InvalidOperationException();

            // All three button and type settings and Pages must be set before completion; calling
            // this twice throws.
            if (PageType == null || AllButtons == null || DefaultButtons == null || Pages == null)
                throw new InvalidOperationException();

            IsInitializationComplete = true;
            Update();
        }

        bool IsInitializationComplete { get; set; }

        protected void UpdateButtons()
        {
            if (!IsInitializationComplete)
                return;

            foreach (var button in AllButtons)
                button.Update();
        }

        protected void UpdateButton(PropertyEditorButton ownerButton)
        {
            UpdateButton(ownerButton, pageButtonFunc: null, isAllowed: true);
        }

        /// <summary>
        /// A null ownerButton is ignored. The page button, when given, can override enabled,
        /// visible and text, and isAllowed lets the caller force the button off.
        /// </summary>
        protected void UpdateButton(PropertyEditorButton ownerButton, Func<PropertyEditorPageButton> pageButtonFunc, bool isAllowed)
        {
            if (ownerButton == null)
                return;

            bool? isEnabled = null;
            bool? isVisible = null;
            string text = null;

            var pageButton = pageButtonFunc?.Invoke();

            if (pageButton != null)
            {
                isEnabled = pageButton.IsEnabled;
                isVisible = pageButton.IsVisible;
                text = pageButton.Text;
            }

            var actualIsEnabled = PropertyEditorHelper.GetEffectiveButtonEnabledValue(isAllowed, ownerButton.IsEnabled, ownerButton.IsVisible, isEnabled, isVisible);
            var actualIsVisible = PropertyEditorHelper.GetEffectiveButtonVisibleValue(ownerButton.IsVisible, isVisible);
            var actualText = PropertyEditorHelper.GetEffectiveButtonTextValue(ownerButton.DefaultText, ownerButton.Text, text);

            ownerButton.ActualIsEnabled = actualIsEnabled;
            ownerButton.ActualIsVisible = actualIsVisible;
            ownerButton.ActualText = actualText;

            // Any change to one button's enabled state can move the default to another button, so
            // the default is recomputed after each update.
            UpdateDefaultButton();
        }

        protected void UpdateDefaultButton()
        {
            if (!IsInitializationComplete)
                return;

            // The first enabled button in DefaultButtons order wins; with the navigation pane
            // hidden no button is default.
            var defaultButtonLocal = IsNavigationPaneVisible ? DefaultButtons.FirstOrDefault(x => x.ActualIsEnabled) : null;

            // Every other default candidate is cleared first so at most one button is ever marked
            // default.
            foreach (var button in DefaultButtons.Where(x => x != defaultButtonLocal))
            {
                button.IsDefault = false;
            }

            if (defaultButtonLocal != null)
                defaultButtonLocal.IsDefault = true;
        }

        internal void OnPageButtonUpdated()
        {
            UpdateButtons();
        }

        /// <summary>
        /// If the selected page stops being selectable it is deselected; a vetoing preview callback
        /// can keep it selected.
        /// </summary>
        internal void OnPageIsSelectableUpdated()
        {
            var selectedPageLocal = SelectedPage;

            if (selectedPageLocal != null && !selectedPageLocal.IsSelectable)
                SelectPage(default(PropertyEditorPage));

            UpdateButtons();
        }

        internal void OnPageBasicPropertyUpdated()
        {
            UpdateBasicProperties();
        }

        void UpdateBasicProperties()
        {
            // With no page selected only the editor's own flag counts; otherwise both must be
            // enabled.
            ActualIsEnabled = (SelectedPage == null || SelectedPage.IsEnabled) && IsEnabled;
            // Progress shows if either the editor or the selected page reports it.
            ActualIsProgress = (SelectedPage != null && SelectedPage.IsProgress) || IsProgress;

            var actualIsNavigationPaneVisible = PropertyEditorHelper.GetEffectiveBooleanValue(IsNavigationPaneVisible, SelectedPage?.IsNavigationPaneVisible);
            var actualIsOrientationPaneVisible = PropertyEditorHelper.GetEffectiveBooleanValue(IsOrientationPaneVisible, SelectedPage?.IsOrientationPaneVisible);
            var actualIsChromeVisible = PropertyEditorHelper.GetEffectiveBooleanValue(IsChromeVisible, SelectedPage?.IsChromeVisible);

            // Hidden chrome also hides both panes, whatever their own settings.
            ActualIsNavigationPaneVisible = actualIsNavigationPaneVisible && actualIsChromeVisible;
            ActualIsOrientationPaneVisible = actualIsOrientationPaneVisible && actualIsChromeVisible;
            ActualIsChromeVisible = actualIsChromeVisible;
        }

        void SetOwner(IList<PropertyEditorPage> pages, PropertyEditor owner)
        {
            // Ownership checks run only when assigning; releasing with a null owner never throws.
            if (owner != null)
            {
                foreach (var page in pages)
                {
                    // A page may belong to only one editor at a time and must be of PageType; both
                    // checks run for every page before any Owner is set.
                    if (page.Owner != null)
                        throw new InvalidOperationException();

                    if (!PageType.IsInstanceOfType(page))
                        throw new InvalidOperationException();
                }
            }

            foreach (var page in pages)
                page.Owner = owner;
        }

        bool SelectPageInternal(PropertyEditorPage newPage, int newPageIndex)
        {
            // Selecting a non-selectable page throws rather than returning false; false is
            // reserved for a vetoed change.
            if (newPage != null && !newPage.IsSelectable)
                throw new InvalidOperationException();

            // The current page may veto leaving before the new page is asked, so a veto from
            // either leaves the selection and callbacks untouched.
            if (SelectedPage != null && !SelectedPage.InvokePreviewDeselectCallback())
                return false;

            if (newPage != null && !newPage.InvokePreviewSelectCallback())
                return false;

            if (SelectedPage != null)
            {
                // The old page's IsSelected is cleared before its deselected callback, and the
                // field still points at it during the callback.
                SelectedPage.IsSelected = false;
                SelectedPage.InvokeDeselectedCallback();
            }

            // Field and index are set together so SelectedPage and SelectedPageIndex always agree.
            selectedPage = newPage;
            selectedPageIndex = newPageIndex;

            if (SelectedPage != null)
            {
                SelectedPage.IsSelected = true;
                SelectedPage.InvokeSelectedCallback();
            }

            RaisePropertyChanged(() => SelectedPage);
            RaisePropertyChanged(() => SelectedPageIndex);

            // Buttons and editor-wide flags depend on the selected page and are recomputed only
            // after the callbacks have run.
            UpdateButtons();
            UpdateBasicProperties();

            return true;
        }
    }
}
