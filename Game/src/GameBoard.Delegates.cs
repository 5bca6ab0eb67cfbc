/// <summary>
///  Called when the board is built
/// </summary>
public delegate void BoardBuiltEventType();
