/*
 * Top-level saved settings: audio and rating flags, split-test data, visited screens, first-seen
 * powerups, and the profile list, which starts with one default ProfileData. InitSplitTest
 * initializes the split test and then overwrites every profile's Chips with its StartCoins.
 */
using System.Collections.Generic;

public class SaveData
{
    public const string VERSION = "Vers. 3 - 7-18-2014";

    public bool HasRatedTheGame;

    public int GameRatingCounter;

    public bool DisableAllAds;

    public bool IsAudioEnabled = true;

    public float SoundCueVolume = 1;

    public float MusicVolume = 1;

    public int ActiveProfileIndex;

    public List<ProfileData> Profiles = new List<ProfileData>()
    {
        new ProfileData()
    };

    // Split Test Data
    public SplitTestData SplitTest = new SplitTestData();

    public List<GameScreenType> ScreensVisited = new List<GameScreenType>();

    public List<PowerupType> PowerupsFirstSeen = new List<PowerupType>();

    #region Split Test Functions

    public void InitSplitTest()
    {
        SplitTest.Initialize();

        foreach (ProfileData profile in Profiles)
        {
            profile.Chips = SplitTest.StartCoins;
        }
    }

    #endregion
}
