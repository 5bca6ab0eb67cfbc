using JsonFx.Json;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

/// <summary>
/// One row of the rank list: name, score, rank, wins, level, picture and powerups used.
/// </summary>
public class RankScreenListItem : MonoBehaviour
{
    #region Inspector fields
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private UILabel scoreLabel;
    [SerializeField]
    private ProfilePicture profilePicture;
    [SerializeField]
    private UILabel rankLabel;
    [SerializeField]
    private UILabel numWinsLabel;
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    private UISprite background;
    [SerializeField]
    private GameObject playerHighlight;
    [SerializeField]
    private UISprite[] powerupSprites = new UISprite[3];
    [SerializeField]
    private Color inactiveColor = Color.gray;
    #endregion Inspector fields

    #region Member Fields
    Color nameActiveColor;
    Color scoreActiveColor;
    #endregion Member Fields

    void Awake()
    {
        // The inspector colours are kept so rows can switch back from inactiveColor.
        nameActiveColor = nameLabel.color;
        scoreActiveColor = scoreLabel.color;
    }

    /// <summary>
    /// Initializes the list item.
    /// </summary>
    /// <param name="user">The user to base the initialization off of.</param>
    /// <param name="name">The name of the player.</param>
    /// <param name="rank">The current rank of the player.</param>
    public void Initialize(PokerTableUserResponse user, string name, int rank)
    {
        bool isCurrentUser = user.UserId == UserData.UserID;

        nameLabel.text = name + Localization.Get("520") + " " + user.Level;
        // Players with no score yet are greyed out.
        nameLabel.color = user.HighScore > 0 ? nameActiveColor : inactiveColor;
        scoreLabel.color = user.HighScore > 0 ? scoreActiveColor : inactiveColor;
        levelLabel.text = user.Level > 0 ? user.Level.ToString() : "?";
        if(isCurrentUser)
        {
            // For the local player, local progress is shown instead of the server level.
            levelLabel.text = UserData.OverallScenarioProgress.ToString();
        }
        // Update the player highlight image for this user.
        playerHighlight.SetActive(isCurrentUser);

        profilePicture.SetTableUserPicture(user);

        // Update dynamically changing info.
        SetDynamicTextFields(user, rank);

        // Update the powerup icons if applicable.
        SetPowerupSprites(user);
    }

    public void UpdateItem(PokerTableUserResponse user, int rank)
    {
        SetDynamicTextFields(user, rank);
        SetPowerupSprites(user);
    }
    
    /// <summary>
    /// Only the rank is updated; payout is not used.
    /// </summary>
    public void UpdateItem(int rank, int payout)
    {
        // Update rank
        rankLabel.text = rank.ToString();
    }

    private void SetDynamicTextFields(PokerTableUserResponse user, int rank)
    {
        // Update score
        scoreLabel.text = user.HighScore.ToString("N0");

        // Update rank
        rankLabel.text = rank.ToString();

        // Update win counter
        numWinsLabel.text = string.Format(Localization.Get("339"), user.NumWins);
    }

    private void SetPowerupSprites(PokerTableUserResponse user)
    {
        PowerupType powerup;
        string powerups = user.PowerupsUsed;
        // Slots after the last extracted powerup are cleared below.
        int i = 0;
        for (; i < powerupSprites.Length; i++)
        {
            if (PowerupManager.ExtractPowerupFromString(ref powerups, out powerup))
            {
                // Powerup exists.
                powerupSprites[i].spriteName = PowerupManager.PowerupSprite(powerup);
            }
            else
            {
                break;
            }
        }
        // Clears the remaining slots.
        for (; i < powerupSprites.Length; i++)
        {
            // There is no next powerup in the list.  Clear.
            powerupSprites[i].spriteName = "Powerup_Empty";
        }
    }
}
