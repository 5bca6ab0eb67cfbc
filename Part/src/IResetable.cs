/// <summary>
/// Contract for objects that can return themselves to a starting state.
/// </summary>
public interface IResetable
{
	void Reset();
}
