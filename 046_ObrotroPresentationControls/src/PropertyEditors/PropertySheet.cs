/*
 * Property editor whose pages are PropertySheetPage objects and which has Accept, Apply and Cancel
 * buttons. Each button runs the same two-phase sequence. First come each selectable page's sync
 * and then async previews, followed by the sheet's own previews. Only if none of them returns
 * false do each page's action and then the sheet's action run. The constructor builds the buttons,
 * sets the page type and button sets, starts with no pages and finishes initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
	public sealed class PropertySheet : PropertyEditor
	{
		/// <summary>
		/// The cast throws InvalidCastException if a page in the base collection is not a
		/// PropertySheetPage.
		/// </summary>
		public new IEnumerable<PropertySheetPage> Pages => base.Pages.Cast<PropertySheetPage>();

		public new PropertySheetPage SelectedPage => (PropertySheetPage)base.SelectedPage;

		public PropertyEditorButton AcceptButton { get; }
		public PropertyEditorButton ApplyButton { get; }
		public PropertyEditorButton CancelButton { get; }

		public Func<PropertySheet, bool> PreviewAcceptFunc { get; set; }
		public Func<PropertySheet, bool> PreviewApplyFunc { get; set; }
		public Func<PropertySheet, bool> PreviewCancelFunc { get; set; }

		public Func<PropertySheet, Task<bool>> PreviewAcceptFuncAsync { get; set; }
		public Func<PropertySheet, Task<bool>> PreviewApplyFuncAsync { get; set; }
		public Func<PropertySheet, Task<bool>> PreviewCancelFuncAsync { get; set; }

		public Action<PropertySheet> AcceptAction { get; set; }
		public Action<PropertySheet> ApplyAction { get; set; }
		public Action<PropertySheet> CancelAction { get; set; }

		public PropertySheet()
		{
			AcceptButton = new PropertyEditorButton(PropertyEditorButtonId.Accept, ExecuteAccept, true, true, Properties.Resources.PropertySheetAcceptButtonText, UpdateAcceptButton);
			ApplyButton = new PropertyEditorButton(PropertyEditorButtonId.Apply, ExecuteApply, true, true, Properties.Resources.PropertySheetApplyButtonText, UpdateApplyButton);
			CancelButton = new PropertyEditorButton(PropertyEditorButtonId.Cancel, ExecuteCancel, true, true, Properties.Resources.PropertySheetCancelButtonText, UpdateCancelButton);

			PageType = typeof(PropertySheetPage);
			AllButtons = new[] { AcceptButton, ApplyButton, CancelButton };
			// Cancel is in AllButtons but is left out of the default set.
			DefaultButtons = new[] { AcceptButton, ApplyButton };

			InitializePages(Array.Empty<PropertySheetPage>());
			// Called last, after the buttons, page type and pages are in place, because it runs
			// the registered actions and Update; a second call would throw.
			SetInitializationComplete();
		}

		private async Task ExecuteAccept()
		{
			// ToList fixes the set of selectable pages, so the previews and the actions below see
			// the same pages; pages that are not selectable get neither.
			var pages = Pages.Where(x => x.IsSelectable).ToList();

			foreach (var page in pages)
			{
				if (!PropertyEditorHelper.InvokeCallback(page.PreviewAcceptFunc, page, true))
					return;

				// Example: with selectable pages A and B, if B's async preview returns false, A's
				// previews have already run, but no page or sheet accept action runs.
				if (!await PropertyEditorHelper.InvokeCallbackAsync(page.PreviewAcceptFuncAsync, page, true))
					return;
			}

			if (!PropertyEditorHelper.InvokeCallback(PreviewAcceptFunc, this, true))
				return;

			if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewAcceptFuncAsync, this, true))
				return;

			// Actions run only after every preview has passed, and their results are not checked.
			foreach (var page in pages)
			{
				PropertyEditorHelper.InvokeCallback(page.AcceptAction, page);
			}

			PropertyEditorHelper.InvokeCallback(AcceptAction, this);
		}

		private void UpdateAcceptButton()
		{
			UpdateButton(AcceptButton);
		}

		private async Task ExecuteApply()
		{
			// Same sequence as ExecuteAccept, using the Apply previews and actions.
			var pages = Pages.Where(x => x.IsSelectable).ToList();

			foreach (var page in pages)
			{
				if (!PropertyEditorHelper.InvokeCallback(page.PreviewApplyFunc, page, true))
					return;

				if (!await PropertyEditorHelper.InvokeCallbackAsync(page.PreviewApplyFuncAsync, page, true))
					return;
			}

			if (!PropertyEditorHelper.InvokeCallback(PreviewApplyFunc, this, true))
				return;

			if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewApplyFuncAsync, this, true))
				return;

			foreach (var page in pages)
			{
				PropertyEditorHelper.InvokeCallback(page.ApplyAction, page);
			}

			PropertyEditorHelper.InvokeCallback(ApplyAction, this);
		}

		private void UpdateApplyButton()
		{
			UpdateButton(ApplyButton);
		}

		private async Task ExecuteCancel()
		{
			// Same sequence as ExecuteAccept with the Cancel callbacks, so a preview can also stop
			// the cancel.
			var pages = Pages.Where(x => x.IsSelectable).ToList();

			foreach (var page in pages)
			{
				if (!PropertyEditorHelper.InvokeCallback(page.PreviewCancelFunc, page, true))
					return;

				if (!await PropertyEditorHelper.InvokeCallbackAsync(page.PreviewCancelFuncAsync, page, true))
					return;
			}

			if (!PropertyEditorHelper.InvokeCallback(PreviewCancelFunc, this, true))
				return;

			if (!await PropertyEditorHelper.InvokeCallbackAsync(PreviewCancelFuncAsync, this, true))
				return;

			foreach (var page in pages)
			{
				PropertyEditorHelper.InvokeCallback(page.CancelAction, page);
			}

			PropertyEditorHelper.InvokeCallback(CancelAction, this);
		}

		private void UpdateCancelButton()
		{
			UpdateButton(CancelButton);
		}
	}
}
