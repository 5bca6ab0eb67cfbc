/*
 * Shows the awards list: on enable it reads the static Filter, sets the title, adds AwardItem rows
 * under the grid and repositions the grid, and on disable it destroys every row it created. For
 * table awards it adds one row for each history result the local user placed in, followed by four
 * placeholder rows. Created rows are tracked in awardEntries, and the disable step cleans up from
 * that list.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;
using System.Collections.Generic;

public class AwardScreen : GameScreen
{
    public enum AwardTypes
    {
        Table,
        Challenge
    }

    public ScrollingGrid scrollingGrid;
    public UIGrid grid;
    public GameObject awardPrefab;
    public UILabel title;

    /// <summary>
    /// Every row object made by CreateAward, so OnDisableScreen can destroy them; without it, each
    /// enable would add another full set of rows.
    /// </summary>
    private List<GameObject> awardEntries = new List<GameObject>();

    public AwardScreen() : base()
    {
    }

    /// <summary>
    /// Read on each enable to choose which list to build, so it must be set before the screen is
    /// shown.
    /// </summary>
    public static AwardTypes Filter { get; set; }

    private AwardItem CreateAward()
    {
        var go = NGUITools.AddChild(grid.gameObject, awardPrefab);

        // Takes the first AwardItem on the new instance; this throws if the prefab has none.
        var item = go.GetComponents<AwardItem>()[0];
        awardEntries.Add(go);
        return item;
    }

    private void CreateAwardEntry(TableHistory history, int index)
    {
        var entry = CreateAward();
        entry.Initialize(history, history.results[index]);
        // Real rows get the 'award_A_' prefix and placeholders 'award_B_', so name order puts
        // every placeholder after every real row; the numbers compare as text, so 'award_A_9'
        // sorts after 'award_A_10000'.
        entry.gameObject.name = "award_A_" + entry.Importance.ToString();
    }

    private void CreateAwardEntry(Challenge challenge, int tier, int index, bool completed)
    {
        var entry = CreateAward();
        entry.Initialize(challenge, tier, index, completed);
        entry.gameObject.name = "award_A_" + entry.Importance.ToString();
    }

    private void CreateDummyTableAwardEntry(int index)
    {
        var entry = CreateAward();
        entry.InitializeAsEmptyTableAward(index);
        entry.gameObject.name = "award_B_" + entry.Importance.ToString();
    }

    private void CreateDummyChallengeEntry(int index)
    {
        var entry = CreateAward();
        entry.InitializeAsEmptyChallenge(index);
        entry.gameObject.name = "award_B_" + entry.Importance.ToString();
    }

    private void CreateChallengeAwards()
    {
    }

    private void CreateTableAwards()
    {
        for (int i = 0; i < UserData.TableHistories.Count; ++i)
        {
            for (int j = 0; j < UserData.TableHistories[i].results.Count; ++j)
            {
                // Only results the local user placed in become rows; the rest are skipped.
                if (UserData.TableHistories[i].results[j].DidLocalUserPlace)
                {
                    CreateAwardEntry(UserData.TableHistories[i], j);
                }
            }
        }

        // Create blank entries to fill the list.
        for (int i = 0; i < 4; ++i)
        {
            // Indexes 0 to 3 match the four alphas AwardItem defines for placeholders.
            CreateDummyTableAwardEntry(i);
        }
    }

    protected override void OnEnableScreen()
    {
        if (AwardScreen.Filter == AwardTypes.Challenge)
        {
            title.text = Localization.Get("441");

            CreateChallengeAwards();
        }
        else
        {
            title.text = Localization.Get("442");

            CreateTableAwards();
        }

        // Lays out the rows just added so they take their grid positions.
        grid.Reposition();
    }

    protected override void OnDisableScreen()
    {
        scrollingGrid.PrepareForTransition(false);

        for (int i = 0; i < awardEntries.Count; ++i)
        {
            Destroy(awardEntries[i]);
        }

        // Destroy takes effect at the end of the frame, but the list is cleared now so the next
        // enable starts from an empty list.
        awardEntries.Clear();
    }

    /// <summary>
    /// Both banner-ad hooks only delegate to the base class helpers for scrolling lists.
    /// </summary>
    public override void CreateSpaceForBannerAds()
    {
        ShrinkScrollingListsForBannerAds();
    }

    public override void RemoveSpaceForBannerAds()
    {
        RestoreScrollingListsFromBannerAds();
    }
}
