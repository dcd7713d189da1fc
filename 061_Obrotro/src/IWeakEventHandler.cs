using System;
using System.Diagnostics.CodeAnalysis;

namespace Obrotro
{
	/// <summary>
	/// Helper for the weak event pattern
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix", Justification="Helper for the Weak Event Handler pattern" )]
	public interface IWeakEventHandler
	{
		/// <summary>
		/// Disconnect the handler so it will no longer be called
		/// </summary>
		void Disconnect();
	}

	/// <summary>
	/// Prototypes a weak event handler
	/// </summary>
	public delegate void WeakEventHandlerCallback<TEventArgs>(object destination, object source, TEventArgs args) where TEventArgs : EventArgs;

}
