using System;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// Data for the <see cref="FocusBindingHelper.FocusTriggered"/> event.
	/// </summary>
	public sealed class FocusTriggeredEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FocusTriggeredEventArgs"/> class.
		/// </summary>
		/// <param name="name">The name of the element to focus, or <c>null</c> for the attached element.</param>
		public FocusTriggeredEventArgs(string name)
		{
			Name = name;
		}

		/// <summary>
		/// Gets the name of the element to focus; <c>null</c> or empty means the attached element.
		/// </summary>
		public string Name { get; }
	}
}
