using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extension methods for <see cref="IList{T}"/>s. These are functions that you would often want on <see cref="List{T}"/>s or arrays but are absent.
/// </summary>
public static class IListExtensions
{
	/// <summary>
	/// Randomises the order of items in the <see cref="IList"/>s.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)
	{
		// An empty list gives an end index of -1, so the loop never runs.
		ShuffleRange(list, 0, list.Count - 1);
	}

	/// <summary>
	/// Randomises the order of items in the <see cref="IList"/> between the specified start index and end index.
	/// </summary>
	public static void ShuffleRange<T>(this IList<T> list, int startIndex, int endIndex)
	{
		// Fisher–Yates over the inclusive range startIndex to endIndex; both indexes must be
		// valid.
		for (int i = endIndex; i > startIndex; i--)
		{
			// Random.Range with ints excludes the maximum, so i + 1 lets an element stay where it
			// is.
			int j = UnityEngine.Random.Range(startIndex, i + 1);
			T temp = list[j];
			list[j] = list[i];
			list[i] = temp;
		}
	}

	/// <summary>
	/// Gets randomly selected item from a collection.
	/// </summary>
	/// <returns><see cref="default"/> if the collection is <see cref="null"/> or empty.</returns>
	public static T Random<T>(this IList<T> collection)
	{
		if (collection == null || collection.Count == 0)
		{
			return default;
		}

		// The integer overload excludes Count, so the index is always in range.
		int randomIndex = UnityEngine.Random.Range(0, collection.Count);

		return collection[randomIndex];
	}

	/// <summary>
	/// Swaps the item at <paramref name="firstIndex"/> in the <see cref="IList"/> to <paramref name="secondIndex"/>, and vice versa.
	/// </summary>
	public static void Swap<T>(this IList<T> collection, int firstIndex, int secondIndex)
	{
		var temp = collection[firstIndex];
		collection[firstIndex] = collection[secondIndex];
		collection[secondIndex] = temp;
	}
}
