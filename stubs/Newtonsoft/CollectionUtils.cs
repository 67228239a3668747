// Replacement for Newtonsoft.Json.Utilities.CollectionUtils.IndexOf, which the game calls and the
// real package keeps internal.
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
	public static class CollectionUtils
	{
		/// <summary>Index of the first element that matches, or -1.</summary>
		public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
		{
			int index = 0;
			foreach (T value in collection)
			{
				if (predicate(value)) return index;
				index++;
			}
			return -1;
		}
	}
}
