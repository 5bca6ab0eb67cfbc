/*
 * Fills one row of the awards list in one of four ways: a placed table result, a challenge, or a
 * faded placeholder for either kind. Each setup path sets label text and sprite names, switches
 * parts of the row on or off, and assigns Importance, which AwardScreen appends to the row's
 * object name. Placeholder paths disable labels that the other paths do not turn back on, so a
 * row's look depends on which paths were called on it.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class AwardItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel tableLabel;
    public UILabel placeLabel;
    public UILabel goldLabel;
    public UILabel questionMarkLabel;

    public UISprite backgroundSprite;
    public UISprite awardSprite;
    public UISprite goldSprite;
    public UISprite checkSprite;

    /// <summary>
    /// Background tint for challenge rows that are not completed; completed rows use white.
    /// </summary>
    public Color incompleteColor = Color.white;

    /// <summary>
    /// Localization key for a format string that takes the tier name as {0} and the place name as
    /// {1}.
    /// </summary>
    private static string tableTrophyNameFormatString = "545";
    /// <summary>
    /// Localization keys indexed directly by result.Tier, so tiers 0 through 10 are valid.
    /// </summary>
    private static string[] tierNames = {
        "546",
        "547",
        "548",
        "549",
        "551",
        "552",
        "553",
        "554",
        "555",
        "556",
        "557"
    };

    /// <summary>
    /// Localization keys indexed by result.Place - 1, so places 1 through 10 are valid and place 1
    /// reads entry 0.
    /// </summary>
    private static string[] placeNames = {
        "558",
        "559",
        "560",
        "561",
        "562",
        "563",
        "564",
        "565",
        "566",
        "567"
    };

    /// <summary>
    /// Placeholder alpha by row index, fading from 0.6 to 0.1 for later rows; only indexes 0 to 3
    /// are valid, and any other throws IndexOutOfRangeException.
    /// </summary>
    private static float[] emptyEntryAlphas = { 0.6f, 0.4f, 0.2f, 0.1f };

    /// <summary>
    /// Number that AwardScreen appends to each row's object name; each setup path assigns it.
    /// </summary>
    public int Importance
    {
        get;
        private set;
    }

    public void Initialize(TableHistory history, TableHistory.ResultData result)
    {
        // Uses the live table's current name when that table is loaded, otherwise the name stored
        // with the history entry.
        if (TableManager.IsTableLoaded(history.id))
        {
            PokerTableResponse table = TableManager.GetTableByID(history.id);
            tableLabel.text = table.Name;
        }
        else
        {
            tableLabel.text = history.name;
        }

        nameLabel.text = string.Format(Localization.Get(tableTrophyNameFormatString), Localization.Get(tierNames[result.Tier]), Localization.Get(placeNames[result.Place - 1]));
        placeLabel.text = result.Place.ToString();
        goldLabel.text = result.Reward.ToString();

        awardSprite.spriteName = "TrophyIcon";
        goldSprite.spriteName = "Button_GoldChipPrice";

        placeLabel.enabled = true;

        // Tier is weighted so it outranks reward while Reward stays below 10000; for example, tier
        // 2 with reward 500 gives 20500.
        Importance = result.Tier * 10000 + result.Reward;

        backgroundSprite.color = Color.white;

        checkSprite.enabled = false;
        questionMarkLabel.enabled = false;
    }

    public void InitializeAsEmptyTableAward(int index)
    {
        // The 100000 offset puts placeholders above table rows in that range; index 3 gives
        // 100003.
        Importance = 100000 + index;

        tableLabel.enabled = false;
        nameLabel.enabled = false;
        placeLabel.enabled = false;
        checkSprite.enabled = false;

        goldLabel.text = "--";
        // Placeholder parts are drawn in black with this index's alpha, and the background in
        // white with the same alpha.
        goldLabel.color = new Color(0, 0, 0, emptyEntryAlphas[index]);

        awardSprite.spriteName = "trophy_blank";
        awardSprite.color = new Color(0, 0, 0, emptyEntryAlphas[index]);

        goldSprite.spriteName = "chip_blank";
        goldSprite.color = new Color(0, 0, 0, emptyEntryAlphas[index]);

        questionMarkLabel.enabled = true;
        questionMarkLabel.color = new Color(0, 0, 0, emptyEntryAlphas[index]);

        backgroundSprite.color = new Color(1, 1, 1, emptyEntryAlphas[index]);
    }

    public void Initialize(Challenge challenge, int tier, int index, bool completed)
    {
        tableLabel.text = string.Empty;
        nameLabel.text = challenge.Text;

        goldLabel.enabled = false;

        awardSprite.spriteName = "Button_Challenge_Icon";
        goldSprite.spriteName = "XP_Star";

        placeLabel.enabled = false;

        // Tier in thousands plus position within the tier: tier 3, index 7 gives 3007.
        Importance = 1000 * tier + index;

        backgroundSprite.color = completed ? Color.white : incompleteColor;

        checkSprite.enabled = completed;
        questionMarkLabel.enabled = false;
    }

    public void InitializeAsEmptyChallenge(int index)
    {
        // Multiplies by the index instead of adding it, so index 2 gives 200000.
        Importance = 100000 * index;
        tableLabel.enabled = false;
        nameLabel.enabled = false;
        placeLabel.enabled = false;
        goldLabel.enabled = false;

        checkSprite.enabled = false;

        awardSprite.spriteName = "Button_Challenge_Icon_Blank";
        awardSprite.color = new Color(0, 0, 0, emptyEntryAlphas[index]);
        goldSprite.spriteName = "XP_Star_Blank";
        goldSprite.color = new Color(0, 0, 0, emptyEntryAlphas[index]);

        backgroundSprite.color = new Color(1, 1, 1, emptyEntryAlphas[index]);

        questionMarkLabel.enabled = true;
        questionMarkLabel.color = new Color(0, 0, 0, emptyEntryAlphas[index]);
    }
}
