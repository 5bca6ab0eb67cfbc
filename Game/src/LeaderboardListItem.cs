/*
 * Fills one leaderboard row from a user record: rank, formatted high score, level text, a display
 * name picked by priority, a highlight for the local player and up to three powerup icons.
 */
using System.Linq;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class LeaderboardListItem : MonoBehaviour
{
    public UILabel rankLabel;
    public UILabel scoreLabel;
    public UILabel nameLabel;
    public UILabel levelLabel;

    public UISprite playerHighlight;
    public UISprite[] powerupSprites = new UISprite[3];

    public void Initialize(RetrieveUserResponse user, int rank, bool viewingFriendList)
    {
        rankLabel.text = rank.ToString();
        scoreLabel.text = user.HighScore.ToString("N0");
        levelLabel.text = string.Format(Localization.Get("318"), user.Level);

        // Show the user's own alias/stage in this widget, regardless of what's on the server
        if (user.ID == UserData.UserID)
        {
            nameLabel.text = UserData.Name;
            levelLabel.text = string.Format(Localization.Get("318"), UserData.OverallScenarioProgress);
        }
        else if (SocialMediaManager.FacebookUserCache.ContainsKey(user.FacebookID) && SocialMediaManager.FriendsList != null && SocialMediaManager.FriendsList.Any(fr => fr.Id == user.FacebookID))
        {
            // Reached only when the Facebook ID is both cached and in the loaded friends list;
            // otherwise the server alias is used, then a name generated from the user ID.
            nameLabel.text = SocialMediaManager.FacebookUserCache[user.FacebookID].FullName;
        }
        else if (!string.IsNullOrEmpty(user.Alias))
        {
            nameLabel.text = user.Alias;
        }
        else
        {
            nameLabel.text = string.Format(Localization.Get("320"), Utility.GetRandomStringFromUserId(user.ID));
        }

        // Appended after every name branch, so the level follows the name even for the local
        // player.
        nameLabel.text += Localization.Get("520") + " " + user.Level;

        playerHighlight.enabled = user.ID == UserData.UserID;

        for (int i = 0; i < powerupSprites.Length; i++)
        {
            // Every slot is reset to the empty icon first, so a reused row does not keep icons
            // from a previous user.
            powerupSprites[i].spriteName = "Icon_EmptyPowerup_ListItem";
        }

        int powerupIcon = 0;
        for (int i = 0; i < 3; i++)
        {
            PowerupType powerup;
            // PowerupsUsed is passed by reference so each call can change the field; at most three
            // extractions are tried, and the filled slots are packed from the left.
            if (PowerupManager.ExtractPowerupFromString(ref user.PowerupsUsed, out powerup))
            {
                powerupSprites[powerupIcon].spriteName = PowerupManager.PowerupSprite(powerup);
                powerupIcon++;

                if (powerupIcon >= powerupSprites.Length)
                    break;
            }
        }
    }
}
