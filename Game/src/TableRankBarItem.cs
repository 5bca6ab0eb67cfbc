/*
 * One row of the rank bar: it holds the user it shows, its labels, its picture and the position
 * and scale tweens that TableRankBar sets and plays, and each picture method passes straight
 * through to its ProfilePicture.
 */
using UnityEngine;
using BradaNo.SwapDrop.Web.Contracts;

public class TableRankBarItem : MonoBehaviour {
    public PokerTableUserResponse user;
    public UILabel userName;
    public UILabel scoreLabel;
    public UILabel rankLabel;
    public UILabel rewardAmount;
    public UISprite rewardCoin;
    public TweenPosition twnPos;
    public TweenScale twnScale;
    public ProfilePicture profilePicture;

    public void SetProfilePicture() {
        profilePicture.SetTableUserPicture(user);
    }

    public void SetProfilePictureFromFacebookId(string facebookId) {
        // Falls back to the empty picture when Facebook is not initialised or the ID is not in the
        // user cache.
        if (SocialMediaManager.FacebookHasBeenInitialized && SocialMediaManager.FacebookUserCache.ContainsKey(facebookId)) {
            FacebookUser facebookUser = SocialMediaManager.FacebookUserCache[facebookId];
            profilePicture.SetFBUserPicture(facebookUser);
        } else {
            SetEmptyProfilePicture();
        }
    }

    public void SetLocalUserPicture() {
        profilePicture.SetPlayerPicture();
    }

    public void SetEmptyProfilePicture() {
        profilePicture.SetEmptyProfilePicture();
    }
}
