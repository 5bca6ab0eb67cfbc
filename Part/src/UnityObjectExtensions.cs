using UnityEngine;


/// <summary>
/// Generic <see cref="UnityEngine.Object"/> helper methods.
/// </summary>
public static class UnityObjectExtensions
{
	public static string NullSafeName(this Object @object)
	{
		// Uses Unity's overloaded equality, so destroyed objects also read as "null".
		if (@object == null)
		{
			return "null";
		}
		return @object.name;
	}
}
