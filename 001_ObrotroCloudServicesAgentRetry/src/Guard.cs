/*
 * Throws ArgumentNullException with the given parameter name when a reference argument is null.
 */
using System;

namespace Obrotro.CloudServices.Agent.Retry
{
	public static class Guard
	{
		public static void NotNull<TNullable>(TNullable nullable, string name) where TNullable : class
		{
			if (nullable == null)
			{
				throw new ArgumentNullException(name);
			}
		}
	}
}
