/*
 * Declares a GameScreen subclass whose only code is a constructor that calls the base constructor.
 */
using UnityEngine;

public class AboutScreen : GameScreen
{
    public AboutScreen() : base()
    {
    }
}
