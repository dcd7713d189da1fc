using System;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// Lets a view model move focus in its view. The view sets it on an element through the
	/// FocusExtensions.FocusBindingHelper attached property; each call to <see cref="Focus"/> then
	/// focuses that element, or the descendant with the given name.
	/// </summary>
	public sealed class FocusBindingHelper
	{
		/// <summary>
		/// Raised by <see cref="Focus"/>; the elements this helper is attached to handle it.
		/// </summary>
		public event EventHandler<FocusTriggeredEventArgs> FocusTriggered;

		/// <summary>
		/// Requests focus for the attached element, or for its descendant named <paramref name="name"/>.
		/// </summary>
		/// <param name="name">The name of the descendant to focus, or <c>null</c> for the attached element itself.</param>
		public void Focus(string name = null)
		{
			FocusTriggered?.Invoke(this, new FocusTriggeredEventArgs(name));
		}
	}
}
