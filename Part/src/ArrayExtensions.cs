/*
 * Array helpers that wrap Array.IndexOf; Contains treats the result -1 as absent.
 */
using System;

public static class ArrayExtensions
{
	public static bool Contains<T>(this T[] array, T value)
	{
		return Array.IndexOf(array, value) != -1;
	}

	public static int IndexOf<T>(this T[] array, T value)
	{
		return Array.IndexOf(array, value);
	}
}
