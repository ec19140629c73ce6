using System.Collections.Generic;

namespace SyteVia.Common
{
	/// <summary>
	/// A class for generic list operations.
	/// </summary>
	public static class ListUtility
	{
		/// <summary>
		/// Clone the specified generic array.
		/// </summary>
		/// <typeparam name="T">The type of the items in the array.</typeparam>
		/// <param name="array">The array to clone.</param>
		/// <returns>The cloned array.</returns>
		public static T[] CloneArray<T>(T[] array)
		{
			// Array.Clone is shallow, so the copy shares item references with the original.
			return (array == null)
				? null
				: (T[])array.Clone();
		}

		/// <summary>
		/// Clone the specified enumerable generic array.
		/// </summary>
		/// <typeparam name="T">The type of the items in the array.</typeparam>
		/// <param name="array">The array to clone.</param>
		/// <returns>The cloned array.</returns>
		public static T[] CloneArray<T>(IEnumerable<T> array)
		{
			List<T> list = CloneList<T>(array);
			return (list == null)
				? null
				: list.ToArray();
		}

		/// <summary>
		/// Clone the specified generic list.
		/// </summary>
		/// <typeparam name="T">The type of the items in the list.</typeparam>
		/// <param name="list">The list to clone.</param>
		/// <returns>The cloned list.</returns>
		public static List<T> CloneList<T>(IEnumerable<T> list)
		{
			// Null input yields null rather than an empty list.
			return (list == null) ? null : new List<T>(list);
		}

		/// <summary>
		/// Get the generic list as an array.
		/// </summary>
		/// <typeparam name="T">The type of the items in the list.</typeparam>
		/// <param name="list">The list to convert to an array.</param>
		/// <returns>An array of the specified list.</returns>
		public static T[] GetListArray<T>(List<T> list)
		{
			return (list == null)
				? null
				: list.ToArray();
		}

		/// <summary>
		/// Determine the junction between the two lists.
		/// </summary>
		/// <typeparam name="T">The type of the list.</typeparam>
		/// <typeparam name="U">The type of the items in the list.</typeparam>
		/// <param name="list1">The first list.</param>
		/// <param name="list2">The second list.</param>
		/// <returns>The set of items from the first list existing in the second list.</returns>
		public static T GetListJunction<T, U>(T list1, T list2)
			where T : List<U>, new()
			where U : class
		{
			// A new list is always returned, empty when list1 is empty; list1 and list2 themselves
			// must not be null.
			T result = new T();
			list1.ForEach(delegate(U item)
			{
				// Casting both sides to object forces reference identity, so an overridden == or
				// Equals on U is ignored; two equal but distinct instances never match. Null items
				// in both lists do match.
				if (list2.Exists(delegate(U other) { return (object)other == (object)item; }))
				{
					// Duplicates in list1 are kept; if list1 holds A twice and list2 holds A once,
					// the result holds A twice, in list1 order.
					result.Add(item);
				}
			});
			return result;
		}

		/// <summary>
		/// Determines the exclusion between the two lists.
		/// </summary>
		/// <typeparam name="T">The type of the list.</typeparam>
		/// <typeparam name="U">The type of the items in the list.</typeparam>
		/// <param name="list1">The first list.</param>
		/// <param name="list2">The second list.</param>
		/// <returns>The set of items from the first list not existing in the second list.</returns>
		public static T GetListExclusion<T, U>(T list1, T list2)
			where T : List<U>, new()
			where U : class
		{
			T result = new T();
			list1.ForEach(delegate(U item)
			{
				// Same reference test as the junction, so an item is dropped only when that very
				// instance is in list2; each item scans list2, so the cost is list1 count times
				// list2 count.
				if (!list2.Exists(delegate(U other) { return (object)other == (object)item; }))
				{
					result.Add(item);
				}
			});
			return result;
		}
	}
}
