/// <summary>
/// Center is 0, so an unset field defaults to center.
/// </summary>
public enum Justification 
{
	Center,
	Left,
	Right
}
