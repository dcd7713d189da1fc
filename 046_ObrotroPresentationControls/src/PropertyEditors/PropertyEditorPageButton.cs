/*
 * Per-page handle for one of the editor's buttons, identified by Id. Changes to its enabled,
 * visible and text values call the update action passed in by whoever creates it. Focus and
 * Execute forward to the owner's button with the same Id.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
	public sealed class PropertyEditorPageButton : ObservableBase
	{
		public PropertyEditorButtonId Id { get; }

		public bool? IsEnabled
		{
			get { return Get(() => IsEnabled); }
			set { Set(() => IsEnabled, value); }
		}

		public bool? IsVisible
		{
			get { return Get(() => IsVisible); }
			set { Set(() => IsVisible, value); }
		}

		public string Text
		{
			get { return Get(() => Text); }
			set { Set(() => Text, value); }
		}

		public void Focus()
		{
			// The page must be attached to an editor; if Owner is null, this throws
			// NullReferenceException.
			Page.Owner.GetButton(Id).Focus();
		}

		public Task Execute()
		{
			return Page.Owner.GetButton(Id).Execute();
		}

		private PropertyEditorPage Page { get; }

		private Action UpdatedAction { get; }

		internal PropertyEditorPageButton(PropertyEditorButtonId id, PropertyEditorPage page, Action updatedAction)
		{
			Id = id;
			Page = page;
			UpdatedAction = updatedAction;

			WhenPropertyChanges(() => IsEnabled, _ => UpdatedAction());
			WhenPropertyChanges(() => IsVisible, _ => UpdatedAction());
			WhenPropertyChanges(() => Text, _ => UpdatedAction());

			InvokeAllRegisteredActions();
		}
	}
}
