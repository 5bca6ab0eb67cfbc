/*
 * Declares marker and data-carrying PropertyAttribute types. Their constructors do no more than
 * store their arguments in public fields for whatever reads them.
 */
using UnityEngine;

public class DepthAttribute : PropertyAttribute
{
	public DepthAttribute() { }
}

public class DescriptionBoxAttribute : PropertyAttribute
{
	public string description;
	public DescriptionBoxAttribute(string description)
	{
		this.description = description;
	}
}

public class HiddenFieldAttribute : PropertyAttribute
{
	public HiddenFieldAttribute() { }
}

public class InfoBoxAttribute : PropertyAttribute
{
	public string infoText;

	public InfoBoxAttribute(string infoText)
	{
		this.infoText = infoText;
	}
}

public class SeparatorAttribute : PropertyAttribute
{
	public SeparatorAttribute() { }
}

public class TextAreaAttribute : PropertyAttribute
{
	public int minLines, maxLines;

	/// <summary>
	/// The parameterless form gives a fixed area with min and max both 3 lines.
	/// </summary>
	public TextAreaAttribute() : this(3, 3) { }

	public TextAreaAttribute(int minLines, int maxLines)
	{
		this.minLines = minLines;
		this.maxLines = maxLines;
	}
}

public class TooltipAttribute : PropertyAttribute
{
	/// <summary>
	/// Unlike the other attributes' fields, this one is readonly, so it cannot change after
	/// construction.
	/// </summary>
	public readonly string text;

	public TooltipAttribute(string text)
	{
		this.text = text;
	}
}
