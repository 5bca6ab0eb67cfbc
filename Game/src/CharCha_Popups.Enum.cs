/// <summary>
/// Indices into the current scenario character's quotes, for CharacterPopup.Activate(int). Each
/// boss level has its own quote list, so each group starts again at 0; the members of a group are
/// consecutive because the callers pick from ranges of them.
/// </summary>
public enum CharCha_Popups
{
	BrickLayer1 = 0,
	BrickLayer2,
	BrickLayer3,
	BrickLayer4,
	BrickLayer5,

	DoubleLockRate = 0,
	DoubleLockRate2,
	DoubleLockRate3,
	DoubleLockRate4,

	NegativePickups = 0,
	NegativePickups2,
	NegativePickups3,
	NegativePickups4,
	NegativePickups5,
	NegativePickups6,

	NoMulti1 = 0,
	NoMulti2,
	NoMulti3,
	NoMulti4,
	NoMulti5,

	Only5CardMatches1 = 0,
	Only5CardMatches2,
	Only5CardMatches3,
	Only5CardMatches4,
	Only5CardMatches5,

	Only60SecToPlay1 = 0,
	Only60SecToPlay2,
	Only60SecToPlay3,

	QuickPop1 = 0
}
