using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Obrotro.Presentation.Controls
{
	/// <summary>
	/// Walks the visual tree.
	/// </summary>
	internal static class VisualTreeExtensions
	{
		/// <summary>
		/// Returns the visual descendants of an element, depth first in child order, leaving out the element itself.
		/// </summary>
		/// <param name="element">The element whose descendants are returned.</param>
		/// <returns>The descendants.</returns>
		public static IEnumerable<DependencyObject> Descendents(this DependencyObject element)
		{
			var childrenCount = VisualTreeHelper.GetChildrenCount(element);
			for (var i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(element, i);
				yield return child;

				foreach (var descendent in child.Descendents())
				{
					yield return descendent;
				}
			}
		}
	}
}
