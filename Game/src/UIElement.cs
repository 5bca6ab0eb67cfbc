/* UIElement.cs
*  This file declares the UIElement enum that is used for defining the type of a UI element.
*/

public enum UIElement
{
	/// <summary>
	/// InputBlocker is zero, so it is the default element.
	/// </summary>
	InputBlocker,
	LoadingScreen,
	NavBar,
	CompactHeader,
	ExpandedHeader,
	BuyChipsButton,
	SuperLoadingScreen,
	InputBlockerDark,
	SuperInputBlockerDark,
	AdInputBlockerDark,
	/// <summary>
	/// No element; -1 so the serialized values above keep their numbers.
	/// </summary>
	None = -1
}
