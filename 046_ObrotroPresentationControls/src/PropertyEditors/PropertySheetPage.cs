using System;
using System.Threading.Tasks;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// A <see cref="PropertyEditorPage"/> for use with a <see cref="PropertySheet"/>.
    /// </summary>
    public sealed class PropertySheetPage :
        PropertyEditorPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertySheetPage"/> class.
        /// </summary>
        public PropertySheetPage()
        {
            // In every constructor of these page and editor classes, this call is the last step,
            // after the members it sets up.
            SetInitializationComplete();
        }

        /// <summary>
        /// Gets the <see cref="PropertySheet"/> that displays this <see cref="PropertySheetPage"/>, or <c>null</c> if this
        /// <see cref="PropertySheetPage"/> is not owned by a <see cref="PropertySheet"/>.
        /// </summary>
        /// <remarks>
        /// Equivalent to <c>(<see cref="PropertySheet"/>)<see cref="PropertyEditorPage.Owner"/></c>
        /// </remarks>
        public new PropertySheet Owner => (PropertySheet)base.Owner;

        // IsContentEnabled

        /// <summary>
        /// Gets a value that indicates whether the content in this <see cref="PropertySheetPage"/> should be enabled.
        /// </summary>
        public bool IsContentEnabled
        {
            // Getter and setter pass the same property expression to the base store, so both must
            // keep naming IsContentEnabled.
            get => Get<bool>(() => IsContentEnabled);
            set => Set(() => IsContentEnabled, value);
        }

        // PreviewAcceptFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="AcceptAction"/> if the user clicks the OK or Accept
        /// button. The delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the
        /// command. Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at
        /// the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<PropertySheetPage, bool> PreviewAcceptFunc { get; set; }

        // PreviewApplyFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="ApplyAction"/> if the user clicks the Apply button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<PropertySheetPage, bool> PreviewApplyFunc { get; set; }

        // PreviewCancelFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="CancelAction"/> if the user clicks the Cancel button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<PropertySheetPage, bool> PreviewCancelFunc { get; set; }

        // PreviewAcceptFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="AcceptAction"/> if the user clicks the OK or Accept button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or
        /// containing <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be
        /// invoked even if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<PropertySheetPage, Task<bool>> PreviewAcceptFuncAsync { get; set; }

        // PreviewApplyFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="ApplyAction"/> if the user clicks the Apply button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or
        /// containing <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be
        /// invoked even if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<PropertySheetPage, Task<bool>> PreviewApplyFuncAsync { get; set; }

        // PreviewCancelFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="CancelAction"/> if the user clicks the Cancel button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or
        /// containing <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be
        /// invoked even if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<PropertySheetPage, Task<bool>> PreviewCancelFuncAsync { get; set; }

        // AcceptAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the OK or Accept button.
        /// </summary>
        public Action<PropertySheetPage> AcceptAction { get; set; }

        // ApplyAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Apply button.
        /// </summary>
        public Action<PropertySheetPage> ApplyAction { get; set; }

        // CancelAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Cancel button.
        /// </summary>
        public Action<PropertySheetPage> CancelAction { get; set; }

        // UpdateAction

        /// <summary>
        /// Gets or sets the delegate that is used to update the content of this page.
        /// </summary>
        public Action<PropertySheetPage> UpdateAction { get; set; }

        /// <inheritdoc/>
        public override void Update()
        {
            // base.Update is not called. Updating this page consists only of running UpdateAction,
            // and nothing else is done here.
            PropertyEditorHelper.InvokeCallback(UpdateAction, this);
        }

        // ContentFunc

        /// <summary>
        /// Gets or sets the delegate that is used to provide the content of this page. This member overrides <see
        /// cref="PropertyEditorPage.ContentFunc"/>.
        /// </summary>
        public new Func<PropertySheetPage, object> ContentFunc { get; set; }

        // PreviewDeselectFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before this page is deselected. The delegate returns <c>true</c> to continue handling
        /// the selection operation or <c>false</c> to stop handling the selection operation.
        /// </summary>
        public Func<PropertySheetPage, bool> PreviewDeselectFunc { get; set; }

        // PreviewSelectFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before this page is selected. The delegate returns <c>true</c> to continue handling
        /// the selection operation or <c>false</c> to stop handling the selection operation.
        /// </summary>
        public Func<PropertySheetPage, bool> PreviewSelectFunc { get; set; }

        // DeselectedAction

        /// <summary>
        /// Gets or sets the delegate that is invoked after this page is deselected.
        /// </summary>
        public Action<PropertySheetPage> DeselectedAction { get; set; }

        // SelectedAction

        /// <summary>
        /// Gets or sets the delegate that is invoked after this page is selected.
        /// </summary>
        public Action<PropertySheetPage> SelectedAction { get; set; }

        /// <inheritdoc cref="ContentFunc"/>
        protected override object InvokeContentCallback()
        {
            // ContentFunc hides the base member, so this override is what lets the typed delegate
            // supply the content. The cast gives the null argument the type object, which matches
            // the delegate's result type.
            return PropertyEditorHelper.InvokeCallback(ContentFunc, this, (object)null);
        }

        /// <inheritdoc cref="PreviewDeselectFunc"/>
        internal override bool InvokePreviewDeselectCallback()
        {
            // The page itself is the delegate's argument. true, the value that means continue, is
            // passed as the helper's third argument, as in the button checks.
            return PropertyEditorHelper.InvokeCallback(PreviewDeselectFunc, this, true);
        }

        /// <inheritdoc cref="PreviewSelectFunc"/>
        internal override bool InvokePreviewSelectCallback()
        {
            // Same shape as the deselect check: a false result from PreviewSelectFunc stops the
            // selection operation before the page becomes selected.
            return PropertyEditorHelper.InvokeCallback(PreviewSelectFunc, this, true);
        }

        /// <inheritdoc cref="DeselectedAction"/>
        internal override void InvokeDeselectedCallback()
        {
            // Runs after the page is deselected, so it cannot veto anything. Vetoing belongs in
            // PreviewDeselectFunc.
            PropertyEditorHelper.InvokeCallback(DeselectedAction, this);
        }

        /// <inheritdoc cref="SelectedAction"/>
        internal override void InvokeSelectedCallback()
        {
            // Runs after the page is selected. Any refusal has to happen earlier, in
            // PreviewSelectFunc.
            PropertyEditorHelper.InvokeCallback(SelectedAction, this);
        }
    }
}
