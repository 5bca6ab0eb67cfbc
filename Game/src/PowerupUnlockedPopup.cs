using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Queues friend gift and request notices and shows them one at a time, sliding in from above the
/// screen.
/// </summary>
public class PowerupUnlockedPopup : MonoBehaviour
{
    //
    // Members
    //
    private class QueueData
    {
        /// <summary>
        /// Resolves the granter's user profile, possibly asynchronously. The entry is ready once a
        /// user is set, or aborted if social media isn't initialized, the granter is empty, or the
        /// lookup fails or returns nobody.
        /// </summary>
        public QueueData(string granter, string title, string text, string sprite) 
        {
            Title = title;
            Sprite = sprite;
            Text = text;

            Granter = granter;

            // assume false
            Abort = false;

            // check to see if it's already been done
            if (SocialMediaManager.FacebookHasBeenInitialized && !String.IsNullOrEmpty(granter))
            {
                // it's ourself
                if (UserData.FacebookData != null && UserData.FacebookData.Id == granter)
                {
                    // The local player's own data is used without a lookup.
                    User = UserData.FacebookData;
                }
                // it's another user
                else
                {
                    // user could be passed in as paremeter here, but just to be safe, assume neither
                    SocialMediaManager.RetrieveFacebookUsers(new List<string>{granter}, users =>
                     {
                        // check to see if valid
                        if (users != null && users.Count() > 0)
                        {
                            // The callback may run later; Update polls IsReady and Abort every
                            // frame until one is set.
                            User = users.First();
                        }
                        else
                        {
                            Abort = true;
                        }
                     }, () =>
                     {
                        Abort = true;
                    });
                }
            }
            else
            {
                Abort = true;
            }
        }

        public string Title { get; private set; }
        public string Sprite { get; private set; }
        public string Text { get; private set; }

        public string Granter { get; private set; }
        public FacebookUser User { get; private set; }

        public bool Abort { get; private set; }

        public bool IsReady { get { return User != null; } }
    }

    //
    // Variables
    //
    [SerializeField]
    public GameObject root;
    
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel powerupName;
    [SerializeField]
    private UILabel friendName;

    [SerializeField]
    private UISprite powerupImage;
    [SerializeField]
    private UITexture portrait;

    [SerializeField]
    private TweenPosition tween;

    [SerializeField]
    private float idleTimeInSec = 2f;

    private List<QueueData> queue;

    private bool isActive;

    //
    // Methods
    //
    void Awake()
    {
        PowerupManager.FriendRequestedPowerup += RequestForPowerupHandler;
        PowerupManager.FriendGrantedPowerup += PowerupGrantedHandler;

        ProgressionManager.FriendRequestedLives += RequestForLivesHandler;
        ProgressionManager.FriendGrantedLives += LivesGrantedHandler;

        // set up tweener
        tween.to.z = transform.localPosition.z;
        // Start position is the resting position moved up by the screen height, so the notice
        // drops in from offscreen.
        tween.from = tween.to;
        tween.from.y += Screen.height;

        // initialize queue
        queue = new List<QueueData>();

        isActive = false;
    }

    void OnDestroy()
    {
        PowerupManager.FriendRequestedPowerup -= RequestForPowerupHandler;
        PowerupManager.FriendGrantedPowerup -= PowerupGrantedHandler;

        ProgressionManager.FriendRequestedLives -= RequestForLivesHandler;
        ProgressionManager.FriendGrantedLives -= LivesGrantedHandler;
    }

    void Update()
    {
        // if we're not dealing with anything and
        // we have stuff in our queue, start doing stuffs
        if (!isActive && queue != null && queue.Count > 0)
        {
            // first we check for any that need to abort
            // if an abort is found, it's handled and nixed
            for (int i = 0; i < queue.Count; ++i)
            {
                // Aborted entries are removed in place; the index is stepped back so the next
                // entry isn't skipped.
                if (queue[i].Abort)
                {
                    Debug.LogWarning("PowerupUnlockedPopup::Update - Queued instance was aborted, from: " + queue[i].Granter);
                    queue.RemoveAt(i);
                    i--;
                }
            }
            
            // now we iterate over the set and see if any are ready
            for (int i = 0; i < queue.Count; ++i)
            {
                // Ready entries are shown in queue order, but an earlier entry still waiting on a
                // lookup doesn't block a later ready one.
                if (queue[i].IsReady)
                {
                    // activate that popup
                    Activate(queue[i]);

                    // break out now, no need to look at more than 1
                    queue.RemoveAt(i);
                    break;
                }
            }
        }
    }

    private void RequestForPowerupHandler(Powerup pow, string requester)
    {
        queue.Add(new QueueData(requester, Localization.Get("804"), pow.Title, PowerupManager.PowerupSprite(pow.Type)));
    }

    private void PowerupGrantedHandler(Powerup pow, string granter)
    {
        queue.Add(new QueueData(granter, Localization.Get("805"), pow.Title, PowerupManager.PowerupSprite(pow.Type)));
    }

    private void RequestForLivesHandler(string requester)
    {
        queue.Add(new QueueData(requester, Localization.Get("802"), string.Empty, "Button_OptionsGiftRequest"));
    }

    private void LivesGrantedHandler(string granter)
    {
        queue.Add(new QueueData(granter, Localization.Get("803"), string.Empty, "Button_OptionsGiftRequest"));
    }

    private void Activate(QueueData data)
    {
        // bug check if paramter is null
        if (data == null)
        {
            return;
        }

        // initialize UI elements to their proper values
        if (UserData.FacebookData != null && UserData.FacebookData.Id == data.Granter)
        {
            // The local player is shown as "YOU!" instead of a name.
            friendName.text = "YOU!";
        }
        else
        {
            friendName.text = (data.User != null ? data.User.FirstName : Localization.Get("585"));
        }
        title.text = data.Title;
        powerupName.text = data.Text;
        powerupImage.spriteName = data.Sprite;
        // The portrait starts empty until the profile picture load replaces it.
        portrait.mainTexture = ReferenceManager.Object.ProfilePictureEmpty;

        CoroutineRunner.RunCoroutine(FacebookLoader.LoadFacebookProfilePic(data.Granter, portrait, null, null));

        // show ALL the things!
        root.SetActive(true);

        // run down tweener, yes we don't return to see when it's done
        // because it doesn't matter at this point, so nope...moving on!
        StartCoroutine(UpdateCoroutine());
    }

    private System.Collections.IEnumerator UpdateCoroutine()
    {
        // start activity!
        isActive = true;

        // start up the intro tween
        tween.Play(true);

        // wait for intro tween to finish
        do
        {
            // Polls until the tween disables itself, which marks it as finished.
            yield return null;
        } while (tween.enabled);

        // wait for the duration of a notification
        yield return new WaitForSeconds(idleTimeInSec);

        // play outro tween
        tween.Play(false);

        // wait for outro tween to finish
        do
        {
            yield return null;
        } while (tween.enabled);

        // turn back off
        root.SetActive(false);

        // set activity to false
        isActive = false;
    }
}
