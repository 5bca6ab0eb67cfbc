/*
 * Plays a staged clear effect: four small lasers, then one big laser, then a nuke particle burst,
 * sequenced by a coroutine rather than by Update. LoadContent must run before Start, because it
 * creates every child object under the major effects panel and caches their Animation, UISprite
 * and ParticleSystem components. Start shows the bomb object and launches UpdateCoroutine on the
 * bomb's UISprite. Update only polls the coroutineDone flag that the coroutine sets at its very
 * end. End stops that coroutine through the same sprite and hides everything, so an early End also
 * halts the sequence.
 */
using UnityEngine;
using System;
using System.Collections;

public class AutoMatchClearVFX : VFXManager.VFX
{
    /// <summary>
    /// The numeric values matter here: the coroutine casts array indexes 0 to 3 to this enum to
    /// choose each small laser's clip.
    /// </summary>
    enum LaserPositions { TopLeft = 0, TopRight, BottomLeft, BottomRight }
    /// <summary>
    /// This is a mutable struct, so every call goes through the array element or the bigLaser field
    /// directly, and the state set in LoadContent stays in place. Copying an element into a local
    /// and loading the copy would leave the stored element with null fields.
    /// </summary>
    private struct LaserData
    {
        GameObject gameObject;
        Animation animator;
        
        /// <summary>
        /// Also returns true before any clip has been played, because it only checks that nothing
        /// is playing.
        /// </summary>
        public bool IsDone()
        {
            return !animator.isPlaying;
        }
        public void StartSmall(LaserPositions position)
        {
            this.gameObject.SetActive(true);
            AnimationClip clip = null;
            // Looks up a clip by name for the given corner. GetClip returns null when the
            // Animation has no clip of that name, which leads to the error below.
            switch(position)
            {
            case LaserPositions.BottomLeft:
                clip = animator.GetClip("Animation_Smalllaser_bottomleft");
                break;
            case LaserPositions.BottomRight:
                clip = animator.GetClip("Animation_smalllaser_bottomright");
                break;
            case LaserPositions.TopLeft:
                clip = animator.GetClip("Animation_Smalllaser_topleft");
                break;
            case LaserPositions.TopRight:
                clip = animator.GetClip("Animation_Smalllaser_topright");
                break;
            // Only a value outside 0..3 reaches this case. The clip stays null, so a second error
            // is logged below and nothing plays.
            default:
                Debug.LogError("AutoMatchClearVFX::LaserData::Start - Invalid position name.");
                break;
            }
            if(clip != null)
            {
                animator.clip = clip;
                animator.Play();
            }
            else
            {
                Debug.LogError("AutoMatchClearVFX::LaserData::Start - Invalid clip name for position: " + position.ToString());
            }
        }
        public void StartBig()
        {
            this.gameObject.SetActive(true);
            // Plays the Animation's default clip, unlike StartSmall, which first picks a named
            // clip.
            animator.Play();
        }
        public void End()
        {
            animator.Stop();
            this.gameObject.SetActive(false);
        }

        public void LoadContent(GameObject prefab)
        {
            // Instantiates the prefab as a child of the major effects panel and keeps it hidden
            // until a Start call.
            this.gameObject = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, prefab);
            this.animator = this.gameObject.GetComponentInChildren<Animation>();
            this.gameObject.SetActive(false);
        }
        public void UnloadContent()
        {
            this.animator = null;
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
    /// <summary>
    /// Holds one entry per LaserPositions value. The coroutine's wait loop compares against the
    /// literal 4, so the two must stay in step.
    /// </summary>
    private LaserData[] smallLasers = new LaserData[4];
    private LaserData bigLaser;
    private GameObject bombGameObject;
    private Animation bombAnimator;
    private UISprite bombSprite;
    private GameObject nukeGameObject;
    private ParticleSystem nukeParticles;
    private bool coroutineDone;
    private System.Action explodeCB;

    public AutoMatchClearVFX(System.Action explode)
    {
        this.explodeCB = explode;
        this.IsMajor = true;
    }

    protected override void Start()
    {
        this.coroutineDone = false;
        this.bombGameObject.SetActive(true);
        // The coroutine runs on the bomb's UISprite component, which is why End stops it with
        // bombSprite.StopAllCoroutines.
        this.bombSprite.StartCoroutine(this.UpdateCoroutine());
    }
    protected override Results Update(float deltaTime)
    {
        // Progress is driven entirely by UpdateCoroutine; this only reports the flag that the
        // coroutine sets last.
        return this.coroutineDone ? Results.Done : Results.Continue;
    }
    protected override void End()
    {
        for (int ix = 0; ix < this.smallLasers.Length; ++ix)
        {
            this.smallLasers[ix].End();
        }
        this.bigLaser.End();
        // Stops a running sequence so it cannot reactivate the lasers or the nuke after they are
        // hidden.
        this.bombSprite.StopAllCoroutines();
        this.bombAnimator.Stop();
        this.bombGameObject.SetActive(false);
        this.nukeGameObject.SetActive(false);
    }
    public override void LoadContent()
    {
        // All four small lasers share the one mesh prefab, but each gets its own instance.
        GameObject objPrefab = ReferenceManager.Prefab.AutoMatchClear_Mesh;
        for(int ix=0;  ix<this.smallLasers.Length; ++ix)
        {
            this.smallLasers[ix].LoadContent(objPrefab);
        }
        
        GameObject parent = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;

        objPrefab = ReferenceManager.Prefab.AutoMatchClear_BigLaser;
        this.bigLaser.LoadContent(objPrefab);

        objPrefab = ReferenceManager.Prefab.AutoMatchClear_Bomb;
        this.bombGameObject = NGUITools.AddChild(parent, objPrefab);
        this.bombAnimator = this.bombGameObject.GetComponentInChildren<Animation>();
        this.bombSprite = this.bombGameObject.GetComponentInChildren<UISprite>();
        this.bombGameObject.SetActive(false);

        objPrefab = ReferenceManager.Prefab.AutoMatchClear_Nuke;
        this.nukeGameObject = NGUITools.AddChild(parent, objPrefab);
        this.nukeParticles = this.nukeGameObject.GetComponentInChildren<ParticleSystem>();
        this.nukeGameObject.SetActive(false);
    }
    public override void UnloadContent()
    {
        for (int ix = 0; ix < this.smallLasers.Length; ++ix)
        {
            this.smallLasers[ix].UnloadContent();
        }
        this.bigLaser.UnloadContent();

        UnityEngine.Object.Destroy(this.bombGameObject);
        this.bombGameObject = null;
        this.bombAnimator = null;
        this.bombSprite = null;

        UnityEngine.Object.Destroy(this.nukeGameObject);
        this.nukeGameObject = null;
        this.nukeParticles = null;
        this.explodeCB = null;
    }
    IEnumerator UpdateCoroutine()
    {
        //animate all 4 lasers:
        for (int ix = 0; ix < smallLasers.Length; ++ix)
        {
            this.smallLasers[ix].StartSmall((LaserPositions) ix);
        }

        //wait until they're all done:
        int numLasersDone = 0;
        // The count is rebuilt from zero on every pass and the coroutine yields at least once, so
        // the loop ends on the frame after all four report done.
        while(numLasersDone < 4)
        {
            numLasersDone = 0;
            for (int ix = 0; ix < smallLasers.Length; ++ix)
            {
                if (this.smallLasers[ix].IsDone())
                {
                    numLasersDone += 1;
                }
            }
            yield return null;
        }

        for (int ix = 0; ix < smallLasers.Length; ++ix)
        {
            this.smallLasers[ix].End();
        }

        //start big laser
        this.bigLaser.StartBig();
        while (!this.bigLaser.IsDone())
        {
            yield return null;
        }
        this.bigLaser.End();

        //start nuke:
        this.nukeGameObject.SetActive(true);
        this.nukeParticles.Play();
        // Fires as the nuke particles begin, so the caller's explosion logic runs alongside the
        // burst rather than after it.
        this.explodeCB();
        while (this.nukeParticles.isPlaying)
        {
            yield return null;
        }
        // This is the only place the flag becomes true; Update returns Done on its next poll.
        this.coroutineDone = true;
    }
}
