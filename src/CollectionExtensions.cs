using System.Collections.Generic;
using UnityEngine;

namespace RenraVio
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// The elements joined with ", " between open and close, e.g. [a, b, c]. Null elements show
		/// as empty.
		/// </summary>
		public static string ToJoinedString<T>(this IEnumerable<T> items, char open, char close)
		{
			return open + string.Join(", ", items) + close;
		}

		public static T ChooseOneRandomly<T>(this IList<T> list)
		{
			return list[Random.Range(0, list.Count)];
		}

		/// <summary>
		/// The element after index, going round from the last to the first. An index of -1 (not in
		/// the list) gives the first.
		/// </summary>
		public static T Next<T>(this IList<T> list, int index)
		{
			return list[(index + 1) % list.Count];
		}

		/// <summary>
		/// The element before index, going round from the first to the last. An index of -1 (not
		/// in the list) gives the last.
		/// </summary>
		public static T Previous<T>(this IList<T> list, int index)
		{
			return list[index <= 0 ? list.Count - 1 : index - 1];
		}
	}
}
