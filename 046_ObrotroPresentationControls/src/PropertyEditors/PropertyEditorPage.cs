/*
 * Base class for one page of a property editor. Every property is read and written through the
 * observable base's Get and Set. The constructor ties changes of IsSelectable and of the enabled,
 * progress and pane-visibility flags to notifications on the owning editor. Subclasses supply the
 * content and the select and deselect callbacks, and call SetInitializationComplete once their
 * setup is done; that call runs the registered actions and then Update.
 */
using System;
using System.Linq.Expressions;

namespace Obrotro.Presentation.Controls.PropertyEditors
{
	public abstract class PropertyEditorPage : ObservableBase
	{
		public PropertyEditor Owner
		{
			get { return Get(() => Owner); }
			// Set only from inside the assembly; while it is null, the Owner notifications below
			// go nowhere.
			internal set { Set(() => Owner, value); }
		}

		public string Name
		{
			get { return Get(() => Name); }
			set { Set(() => Name, value); }
		}

		public string Title
		{
			get { return Get(() => Title); }
			set { Set(() => Title, value); }
		}

		public string InstructionText
		{
			get { return Get(() => InstructionText); }
			set { Set(() => InstructionText, value); }
		}

		public bool ShowFailureIcon
		{
			get { return Get(() => ShowFailureIcon); }
			set { Set(() => ShowFailureIcon, value); }
		}

		public object Content
		{
			get
			{
				// Content is built lazily: the first read with no stored value calls
				// InvokeContentCallback and stores the result, so later reads reuse it; if the
				// callback returns null, it is called again on the next read.
				var content = Get(() => Content);
				if (content == null)
				{
					content = InvokeContentCallback();
					Set(() => Content, content);
				}
				return content;
			}
			set { Set(() => Content, value); }
		}

		public int IndentLevel
		{
			get { return Get(() => IndentLevel); }
			set { Set(() => IndentLevel, value); }
		}

		public bool IsSelectable
		{
			get { return Get(() => IsSelectable); }
			set { Set(() => IsSelectable, value); }
		}

		public bool IsSelected
		{
			get { return Get(() => IsSelected); }
			internal set { Set(() => IsSelected, value); }
		}

		public bool IsEnabled
		{
			get { return Get(() => IsEnabled); }
			set { Set(() => IsEnabled, value); }
		}

		public bool IsProgress
		{
			get { return Get(() => IsProgress); }
			set { Set(() => IsProgress, value); }
		}

		/// <summary>
		/// Changes to any of the three nullable pane flags notify the owner through
		/// OnBasicPropertyChanged, the same as IsEnabled and IsProgress.
		/// </summary>
		public bool? IsNavigationPaneVisible
		{
			get { return Get(() => IsNavigationPaneVisible); }
			set { Set(() => IsNavigationPaneVisible, value); }
		}

		public bool? IsOrientationPaneVisible
		{
			get { return Get(() => IsOrientationPaneVisible); }
			set { Set(() => IsOrientationPaneVisible, value); }
		}

		public bool? IsChromeVisible
		{
			get { return Get(() => IsChromeVisible); }
			set { Set(() => IsChromeVisible, value); }
		}

		protected void SetInitializationComplete()
		{
			// Allowed once per page; a second call throws InvalidOperationException. The flag is
			// set before the registered actions run, and Update runs after them.
			if (IsInitializationComplete)
				throw new InvalidOperationException();
			IsInitializationComplete = true;
			InvokeAllRegisteredActions();
			Update();
		}

		private bool IsInitializationComplete { get; set; }

		protected void OnButtonUpdated()
		{
			Owner?.OnPageButtonUpdated();
		}

		private void OnIsSelectableChanged()
		{
			Owner?.OnPageIsSelectableUpdated();
		}

		private void OnBasicPropertyChanged()
		{
			Owner?.OnPageBasicPropertyUpdated();
		}

		public abstract void Update();

		protected abstract object InvokeContentCallback();
		internal abstract bool InvokePreviewDeselectCallback();
		internal abstract bool InvokePreviewSelectCallback();
		internal abstract void InvokeDeselectedCallback();
		internal abstract void InvokeSelectedCallback();

		protected internal PropertyEditorPage()
		{
			// These defaults are assigned before the change handlers are registered, so a new page
			// starts selectable and enabled.
			IsSelectable = true;
			IsEnabled = true;

			WhenPropertyChanges(() => IsSelectable, _ => OnIsSelectableChanged());
			WhenPropertyChanges(() => IsEnabled, _ => OnBasicPropertyChanged());
			WhenPropertyChanges(() => IsProgress, _ => OnBasicPropertyChanged());
			WhenPropertyChanges(() => IsNavigationPaneVisible, _ => OnBasicPropertyChanged());
			WhenPropertyChanges(() => IsOrientationPaneVisible, _ => OnBasicPropertyChanged());
			WhenPropertyChanges(() => IsChromeVisible, _ => OnBasicPropertyChanged());
		}
	}
}
