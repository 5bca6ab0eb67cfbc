/// <summary>
/// Values run from None at 0 to Leaderboard at 12, so None is the default.
/// </summary>
public enum UINavButtonOverlay
{
	None,
	LeftArrow,
	RightArrow,
	Pause,
	AddPerson,
	Play,
	MainMenu,
	Options,
	Share,
	Replay,
	Lists,
	Inbox,
	Leaderboard
}
