//----------------------------------------------------------
//
//  This file was auto-generated from the csEnums.tt T4
 //  template. To make changes, edit the template and save it
//  to regenerate this file.
//
//----------------------------------------------------------


public enum SpecialCardValues 
{ 
    /// <summary>
    /// Numbering starts at 40 and counts up, so Brick is 46.
    /// </summary>
    Battery = 40,
    Clock,
    Gold,
	Lock,
	Bomb,
	Key,
	Brick
}
