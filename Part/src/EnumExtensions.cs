/*
 * Reads attributes off the enum field whose name matches a value, found by reflection through
 * Enum.GetName. Each method falls back to the value's ToString when there is no matching name,
 * field or attribute.
 */
using System;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// Generic extensions methods for working with Enum property attributes.
/// </summary>
public static class EnumExtensions
{
	public static string[] GetNames(this Enum value)
	{
		Type type = value.GetType();
		// Enum.GetName returns null for a value with no matching member, such as a combined flags
		// value, which skips straight to the fallback.
		string name = Enum.GetName(type, value);

		if (name != null)
		{
			System.Reflection.FieldInfo field = type.GetField(name);
			if (field != null)
			{
				if (Attribute.GetCustomAttribute(field, typeof(AlternateNamesAttribute)) is AlternateNamesAttribute alteranteNames)
				{
					// The attribute's names come first and ToString last, so AlternateNames("a",
					// "b") yields b, a, then the member's own name.
					return alteranteNames.names.Concat(new[] { value.ToString() }).ToArray();
				}
			}
		}

		return new[] { value.ToString() };
	}

	public static string GetDescription(this Enum value)
	{
		Type type = value.GetType();
		string name = Enum.GetName(type, value);
		if (name != null)
		{
			System.Reflection.FieldInfo field = type.GetField(name);
			if (field != null)
			{
				if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
				{
					return attribute.Description;
				}
			}
		}

		return value.ToString();
	}
}
