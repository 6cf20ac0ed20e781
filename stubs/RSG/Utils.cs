// Stand-in for the RSG utilities library (RSG.Utils): the LINQ-style Each extension.
// Written from the game's callers only.
using System;
using System.Collections.Generic;

namespace RSG.Utils
{
	public static class LinqExts
	{
		// Calls fn on each item, eagerly and in order.
		public static void Each<T>(this IEnumerable<T> source, Action<T> fn)
		{
			foreach (var item in source)
			{
				fn(item);
			}
		}
	}
}
