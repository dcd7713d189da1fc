using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Obrotro.Presentation.Properties;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
    /// <summary>
    /// A <see cref="PropertyEditor"/> that displays a wizard interface as a series of <see cref="WizardPage"/> objects.
    /// </summary>
    public sealed class Wizard :
        PropertyEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Wizard"></see> class.
        /// </summary>
        public Wizard()
        {
            // Each button pairs its click handler with an update hook. The Update*Button hooks
            // pass the selected page's matching button, so page and wizard settings combine.
            BackButton = new PropertyEditorButton(
                PropertyEditorButtonId.Back,
                () => ExecuteBack(),
                isEnabled: true,
                isVisible: true,
                text: Resources.WizardBackButtonText,
                action: UpdateBackButton);

            NextButton = new PropertyEditorButton(
                PropertyEditorButtonId.Next,
                () => ExecuteNext(),
                isEnabled: true,
                isVisible: true,
                text: Resources.WizardNextButtonText,
                action: UpdateNextButton);

            // Finish starts disabled while the other three start enabled. Later,
            // UpdateFinishButton passes true at every position.
            FinishButton = new PropertyEditorButton(
                PropertyEditorButtonId.Finish,
                () => ExecuteFinish(),
                isEnabled: false,
                isVisible: true,
                text: Resources.WizardFinishButtonText,
                action: UpdateFinishButton);

            CancelButton = new PropertyEditorButton(
                PropertyEditorButtonId.Cancel,
                () => ExecuteCancel(),
                isEnabled: true,
                isVisible: true,
                text: Resources.WizardCancelButtonText,
                action: UpdateCancelButton);

            PageType = typeof(WizardPage);
            // Cancel is in AllButtons but not in DefaultButtons. DefaultButtons lists Next ahead
            // of Finish and Back.
            AllButtons = new PropertyEditorButton[] { BackButton, NextButton, FinishButton, CancelButton };
            DefaultButtons = new PropertyEditorButton[] { NextButton, FinishButton, BackButton };

            // PageType and both button arrays are assigned before InitializePages runs and before
            // the index change subscription is made.
            InitializePages(Array.Empty<WizardPage>());

            // Every change of SelectedPageIndex, whatever its source, recomputes IsCompleted on
            // all pages.
            WhenPropertyChanges(() => SelectedPageIndex, _ => OnSelectedPageIndexChanged());

            SetInitializationComplete();
        }

        // Pages

        /// <summary>
        /// Gets a collection containing the pages currently owned by this <see cref="Wizard"/>.
        /// </summary>
        /// <remarks>
        /// Equivalent to <c><see cref="PropertyEditor.Pages"/>.Cast&lt;<see cref="WizardPage"/>&gt;()</c>.
        /// </remarks>
        public new IEnumerable<WizardPage> Pages => base.Pages.Cast<WizardPage>();

        // SelectedPage

        /// <summary>
        /// Gets the selected <see cref="WizardPage"/>.
        /// </summary>
        /// <remarks>
        /// Equivalent to <c>(<see cref="WizardPage"/>)<see cref="PropertyEditor.SelectedPage"/></c>.
        /// </remarks>
        public new WizardPage SelectedPage => (WizardPage)base.SelectedPage;

        // BackButton

        /// <summary>
        /// Gets the Back <see cref="PropertyEditorButton"/> for this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton BackButton { get; }

        // NextButton

        /// <summary>
        /// Gets the Next <see cref="PropertyEditorButton"/> for this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton NextButton { get; }

        // FinishButton

        /// <summary>
        /// Gets the Finish <see cref="PropertyEditorButton"/> for this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton FinishButton { get; }

        // CancelButton

        /// <summary>
        /// Gets the Cancel <see cref="PropertyEditorButton"/> for this <see cref="Wizard"/>.
        /// </summary>
        public PropertyEditorButton CancelButton { get; }

        // PreviewBackFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="BackAction"/> if the user clicks the Back button. The delegate
        /// returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command. Depending on
        /// the current state of the control, the delegate may be invoked even if the command can’t be executed at the time (for example,
        /// when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, bool> PreviewBackFunc { get; set; }

        // PreviewNextFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="NextAction"/> if the user clicks the Next button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, bool> PreviewNextFunc { get; set; }

        // PreviewFinishFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="FinishAction"/> if the user clicks the Finish button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, bool> PreviewFinishFunc { get; set; }

        // PreviewCancelFunc

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="CancelAction"/> if the user clicks the Cancel button. The
        /// delegate returns <c>true</c> to continue with execution of the command or <c>false</c> to stop execution of the command.
        /// Depending on the current state of the control, the delegate may be invoked even if the command can’t be executed at the time
        /// (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, bool> PreviewCancelFunc { get; set; }

        // PreviewBackFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="BackAction"/> if the user clicks the Back button. The delegate
        /// returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, Task<bool>> PreviewBackFuncAsync { get; set; }

        // PreviewNextFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="NextAction"/> if the user clicks the Next button. The delegate
        /// returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, Task<bool>> PreviewNextFuncAsync { get; set; }

        // PreviewFinishFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="FinishAction"/> if the user clicks the Finish button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, Task<bool>> PreviewFinishFuncAsync { get; set; }

        // PreviewCancelFuncAsync

        /// <summary>
        /// Gets or sets the delegate that is invoked before the <see cref="CancelAction"/> if the user clicks the Cancel button. The
        /// delegate returns a <see cref="Task{TResult}"/> containing <c>true</c> to continue with execution of the command or containing
        /// <c>false</c> to stop execution of the command. Depending on the current state of the control, the delegate may be invoked even
        /// if the command can’t be executed at the time (for example, when the user doesn’t have sufficient permissions).
        /// </summary>
        public Func<Wizard, Task<bool>> PreviewCancelFuncAsync { get; set; }

        // BackAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Back button.
        /// </summary>
        public Action<Wizard> BackAction { get; set; }

        // NextAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Next button.
        /// </summary>
        public Action<Wizard> NextAction { get; set; }

        // FinishAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Finish button.
        /// </summary>
        public Action<Wizard> FinishAction { get; set; }

        // CancelAction

        /// <summary>
        /// Gets or sets the delegate that is invoked when the user clicks the Cancel button.
        /// </summary>
        public Action<Wizard> CancelAction { get; set; }

        // BackButton

        private async Task ExecuteBack()
        {
            // The page's checks run before the wizard's, and sync before async. The first false
            // ends the click with no action run and no page change.
            if (SelectedPage is not null)
            {
                if (!PropertyEditorHelper.InvokeCallback(SelectedPage.PreviewBackFunc, SelectedPage, true))
                {
                    return;
                }

                // SelectedPage is read again after each await, so a selection change during the
                // wait is what the later steps see.
                if (!await PropertyEditorHelper.InvokeCallbackAsync(SelectedPage.PreviewBackFuncAsync, SelectedPage, true))
                {
                    return;
                }
            }

            if (!PropertyEditorHelper.InvokeCallback(PreviewBackFunc, this, true))
            {
                return;
            }

            if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewBackFuncAsync, this, true))
            {
                return;
            }

            // Actions run only once all checks have passed: the page's action first, then the
            // wizard's.
            if (SelectedPage is not null)
            {
                PropertyEditorHelper.InvokeCallback(SelectedPage.BackAction, SelectedPage);
            }

            PropertyEditorHelper.InvokeCallback(BackAction, this);

            // The target is looked up after the actions, so pages they changed are scanned in
            // their new state. An equal index means there is no earlier selectable page, or no
            // selection (-1), and the selection stays.
            var pageIndex = GetSelectablePageIndexReverse();
            if (pageIndex == SelectedPageIndex)
            {
                return;
            }

            SelectPage(pageIndex);
        }

        private void UpdateBackButton()
        {
            // The scan calls Update on each page it passes, so refreshing this button runs
            // UpdateAction on earlier pages. The flag is true only when an earlier selectable page
            // exists.
            UpdateButton(BackButton, () => SelectedPage?.BackButton, GetSelectablePageIndexReverse() != SelectedPageIndex);
        }

        // NextButton

        private async Task ExecuteNext()
        {
            // Same order as Back: page checks, then wizard checks, then page action, wizard action
            // and the move.
            if (SelectedPage is not null)
            {
                if (!PropertyEditorHelper.InvokeCallback(SelectedPage.PreviewNextFunc, SelectedPage, true))
                {
                    return;
                }

                if (!await PropertyEditorHelper.InvokeCallbackAsync(SelectedPage.PreviewNextFuncAsync, SelectedPage, true))
                {
                    return;
                }
            }

            if (!PropertyEditorHelper.InvokeCallback(PreviewNextFunc, this, true))
            {
                return;
            }

            if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewNextFuncAsync, this, true))
            {
                return;
            }

            if (SelectedPage is not null)
            {
                PropertyEditorHelper.InvokeCallback(SelectedPage.NextAction, SelectedPage);
            }

            PropertyEditorHelper.InvokeCallback(NextAction, this);

            // Looked up after both actions ran. An equal index means no later selectable page, or
            // no selection, and nothing moves.
            var pageIndex = GetSelectablePageIndexForward();
            if (pageIndex == SelectedPageIndex)
            {
                return;
            }

            SelectPage(pageIndex);
        }

        private void UpdateNextButton()
        {
            // This refresh runs UpdateAction on each later page the scan passes. The flag is true
            // only when a later selectable page exists.
            UpdateButton(NextButton, () => SelectedPage?.NextButton, GetSelectablePageIndexForward() != SelectedPageIndex);
        }

        // FinishButton

        private async Task ExecuteFinish()
        {
            // Finish uses the same check and action order as Back and Next but never moves the
            // selection.
            if (SelectedPage is not null)
            {
                if (!PropertyEditorHelper.InvokeCallback(SelectedPage.PreviewFinishFunc, SelectedPage, true))
                {
                    return;
                }

                if (!await PropertyEditorHelper.InvokeCallbackAsync(SelectedPage.PreviewFinishFuncAsync, SelectedPage, true))
                {
                    return;
                }
            }

            if (!PropertyEditorHelper.InvokeCallback(PreviewFinishFunc, this, true))
            {
                return;
            }

            if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewFinishFuncAsync, this, true))
            {
                return;
            }

            if (SelectedPage is not null)
            {
                PropertyEditorHelper.InvokeCallback(SelectedPage.FinishAction, SelectedPage);
            }

            PropertyEditorHelper.InvokeCallback(FinishAction, this);
        }

        private void UpdateFinishButton()
        {
            // true at every position, unlike Back and Next, whose flag depends on a selectable
            // neighbour.
            UpdateButton(FinishButton, () => SelectedPage?.FinishButton, true);
        }

        // CancelButton

        private async Task ExecuteCancel()
        {
            // Cancel follows the same order, and a false from any check keeps the wizard open with
            // both actions skipped.
            if (SelectedPage is not null)
            {
                if (!PropertyEditorHelper.InvokeCallback(SelectedPage.PreviewCancelFunc, SelectedPage, true))
                {
                    return;
                }


                if (!await PropertyEditorHelper.InvokeCallbackAsync(SelectedPage.PreviewCancelFuncAsync, SelectedPage, true))
                {
                    return;
                }
            }


            if (!PropertyEditorHelper.InvokeCallback(PreviewCancelFunc, this, true))
            {
                return;
            }

            if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewCancelFuncAsync, this, true))
            {
                return;
            }

            if (SelectedPage is not null)
            {
                PropertyEditorHelper.InvokeCallback(SelectedPage.CancelAction, SelectedPage);
            }

            PropertyEditorHelper.InvokeCallback(CancelAction, this);
        }

        private void UpdateCancelButton()
        {
            UpdateButton(CancelButton, () => SelectedPage?.CancelButton, true);
        }

        /// <summary>
        /// Retrieves the index of the next selectable page. If no selectable pages are found, the index of the current page is returned.
        /// </summary>
        /// <returns>An integer containing the index of the next selectable page or <see cref="PropertyEditorBase{TPage}.SelectedPageIndex"/> if no
        /// selectable pages are found.</returns>
        private int GetSelectablePageIndexForward()
        {
            // With no selection there is no starting point. Returning -1 equals SelectedPageIndex,
            // which callers treat as no move.
            if (SelectedPageIndex == -1)
            {
                return -1;
            }

            var pageIndex = SelectedPageIndex;
            // Pre-increment starts one past the current page. Example: at index 1, with page 2 not
            // selectable and page 3 selectable, this returns 3, and pages after 3 are not updated.
            while (++pageIndex < PageList.Count)
            {
                var page = PageList[pageIndex];

                // Update runs before IsSelectable is read, so whatever UpdateAction changes is
                // seen by this check.
                page.Update();

                if (page.IsSelectable)
                {
                    return pageIndex;
                }
            }

            // No selectable page ahead. Returning the current index signals no move, and
            // UpdateNextButton's flag becomes false.
            return SelectedPageIndex;
        }

        /// <summary>
        /// Retrieves the index of the previous selectable page. If no selectable pages are found, the index of the current page is
        /// returned.
        /// </summary>
        /// <returns>An integer containing the index of the previous selectable page or <see
        /// cref="PropertyEditorBase{TPage}.SelectedPageIndex"/> if no selectable pages are found.</returns>
        private int GetSelectablePageIndexReverse()
        {
            // With no selection, -1 comes back, which equals SelectedPageIndex and so means no
            // move.
            if (SelectedPageIndex == -1)
            {
                return -1;
            }

            var pageIndex = SelectedPageIndex;
            // Post-decrement tests the old value, then steps down. From index 2 the loop visits 1
            // then 0, never 2 or -1.
            while (pageIndex-- > 0)
            {
                var page = PageList[pageIndex];

                // Same rule as the forward scan: the page is updated before its IsSelectable is
                // read.
                page.Update();

                if (page.IsSelectable)
                {
                    return pageIndex;
                }
            }

            // No selectable page behind. The current index signals no move, and UpdateBackButton's
            // flag becomes false.
            return SelectedPageIndex;
        }

        // SelectedPageIndex

        private void OnSelectedPageIndexChanged()
        {
            // Pages before the selection are completed and the rest are not. Example: selecting
            // index 2 of 4 marks 0 and 1 completed and 2 and 3 not, and going back to 1 clears 1.
            // Skipped pages before the selection count as completed too, and -1 clears all. The
            // cast needs every page in PageList to be a WizardPage.
            for (var index = 0; index < PageList.Count; index++)
            {
                ((WizardPage)PageList[index]).IsCompleted = index < SelectedPageIndex;
            }
        }
    }
}
