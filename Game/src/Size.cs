/* Size.Enum.cs
*  This file declares the Size enum that is used for defining sizes of notification buttons
*/

public enum Size
{
	/// <summary>
	/// Small is zero, so it is the default size.
	/// </summary>
	Small,
	Medium,
	Large
}
