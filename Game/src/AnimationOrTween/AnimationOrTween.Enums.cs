namespace AnimationOrTween
{
	//----------------------------------------------------------
	//
	//  This file was auto-generated from the csEnums.tt T4
	//  template. To make changes, edit the template and save it
	//  to regenerate this file.
	//
	//----------------------------------------------------------

	// Declare public types
	public enum Direction
	{
	    /// <summary>
	    /// Reverse is -1, so Toggle is 0 and Forward is 1.
	    /// </summary>
	    Reverse = -1,
	    Toggle,
	    Forward
	}

	public enum DisableCondition
	{
	    /// <summary>
	    /// Same numbering as Direction: -1, 0, 1.
	    /// </summary>
	    DisableAfterReverse = -1,
	    DoNotDisable,
	    DisableAfterForward
	}

	public enum EnableCondition
	{
	    DoNothing,
	    EnableThenPlay
	}
}
