/*
 * Win variant of the table result popup. On activation it plays a sound and idle animations, and
 * for first place it lights the first firework. StartNextExplosion cycles through the fireworks
 * after that. The reward is credited to chips once the panel finishes tweening in. Share posts a
 * win message to Facebook, prompting a login first when Facebook isn't initialized.
 */
using UnityEngine;
using System.Linq;


using BradaNo.SwapDrop.Web.Contracts;


public class TableWonPopup : TableStatusPopup
{
	[SerializeField]
	private UIButton shareButton;

	[SerializeField]
	private DarkInputBlocker secondaryInputBlocker;

	/// <summary>
	/// Index of the firework currently enabled.
	/// </summary>
	private int counter;

	public Animation[]	animatedObjectsQueue;
	public Animation[]		fireworks;
	public GameObject[] explosions;

	protected override bool IsWinPopup()
	{
		return true;
	}

	protected override void ActivateInternal()
	{
		GameManager.SoundManager.PlaySound("LevelUpPopup",1f);

		for(int i = 0; i < animatedObjectsQueue.Length; i++)
		{
			// Clip name is built from the object's name, so an object named Star plays
			// "Animation_Popup_Star_Idle"; PlayQueued starts it after any clip already playing.
			animatedObjectsQueue[i].PlayQueued("Animation_Popup_"+animatedObjectsQueue[i].transform.name+"_Idle");
		}

		// Compare our place to see if first, if so blow up the sexy fireworks!
		if (place <= 1)
		{
			counter = 0;
			fireworks[counter].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Runs from the forward-tween callback, so chips are credited after the panel is on screen.
	/// </summary>
	protected override void ArrivedOnScreen ()
	{
		GameManager.ChipManager.Score (reward);
	}

	/// <summary>
	/// Disables the current firework and enables the next, wrapping around; with 3 fireworks the
	/// counter goes 2, then 3, which wraps to 0.
	/// </summary>
	public void StartNextExplosion ()
	{
		if (place <= 1)
		{
			fireworks [counter].gameObject.SetActive (false);

			counter ++;
			if (counter >= fireworks.Count ())
			{
				counter = 0;
			}

			fireworks [counter].gameObject.SetActive (true);
		}
	}

	protected override void AnimateOutInternal()
	{
	}


	protected override void DeactivateInternal()
	{
        // Turn off all the left over particle effects that might still be alive and growing
        for (int i = 0; i < explosions.Length; i++)
        {
            explosions[i].SetActive(false);
        }
	}


	/// <summary>
	/// After the login prompt, a changed player closes the popup; otherwise Share retries. Button
	/// and blocker lock input while the post is in flight.
	/// </summary>
	public void Share()
	{
        if (!SocialMediaManager.FacebookHasBeenInitialized)
        {
            ReferenceManager.Object.FacebookLoginPrompt.Show(() =>
            {
                if (UserData.DidChangePlayerOnLastRetrieve)
                {
                    AnimateOut();
                }
                else
                {
                    Share();
                }
            });

            return;
        }

        shareButton.isEnabled = false;
        secondaryInputBlocker.Show();

        string message = string.Empty;

        // Single-player and multiplayer use different localized formats, each filled with the
        // table name.
        if (isSinglePlayer)
        {
            message = string.Format(Localization.Get("450"), tableHistory.name);
        }
        else
        {
            message = string.Format(Localization.Get("410"), tableHistory.name);
        }

        SocialMediaManager.PostMessageToFacebook(
            message,
            SocialMediaManager.FacebookPostType.WonTable,
            PostMessageToFacebookSuccessHandler,
            PostMessageToFacebookFailureHandler);
    }

    /// <summary>
    /// Only the blocker is hidden here; the share button keeps the disabled state set in Share.
    /// </summary>
    private void PostMessageToFacebookSuccessHandler()
    {
        secondaryInputBlocker.Hide();
    }

    /// <summary>
    /// Re-enables the button so the user can retry, and shows an error popup only when there is
    /// error text.
    /// </summary>
    private void PostMessageToFacebookFailureHandler()
    {
        shareButton.isEnabled = true;

        secondaryInputBlocker.Hide();

        string errorMsg = SocialMediaManager.LastPostingError;
        if (!string.IsNullOrEmpty(errorMsg))
        {
            MessagePopup.Activate(Localization.Get("288"), errorMsg);
        }
    }
}
