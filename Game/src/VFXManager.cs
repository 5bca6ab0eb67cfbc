/*
 * Runs visual effects on two tracks. Minor effects start as soon as AddEffect receives them and
 * all advance in UpdateMinor; major effects wait in a first-in-first-out queue and UpdateMajor
 * plays them one at a time. The nested VFX base wraps a subclass's Start, Update and End in
 * StartFX, UpdateFX and EndFX, which track flags, elapsed time and timed token callbacks. Removals
 * requested while an update loop runs are deferred through MarkForDeletion. Each queued major
 * effect calls GameplayScreen.MajorVisualEffectBegin, and its matching End call comes from EndFX
 * or from leaving the queue unplayed.
 */
using UnityEngine;

using System.Collections.Generic;



public class VFXManager
{
    public interface IVFXResource
    {
        void LoadContent();
        void UnloadContent();
    }

    public abstract class VFX : IVFXResource
    {
        public enum Results
        {
            Continue,
            Done
        };

		public delegate void VFXEventHandlerType(VFX effect);

        public bool IsMajor { get; protected set; }
        public bool IsQueued { get; private set; }
        public bool IsActive { get; private set; }
        public bool IsQueuedOrActive { get { return IsQueued || IsActive; } }
        public bool MarkForDeletion { get; set; }
        /// <summary>
        /// True only for a queued major effect at the head of its manager's queue; UpdateMajor also
        /// needs ShouldPlay before it starts it.
        /// </summary>
        public bool IsNextInQueue 
        {
            get
            {
                return IsMajor
                    && IsQueued
                    && vfxManager.majorQueuedEffects.Count > 0
                    && vfxManager.majorQueuedEffects[0] == this;
            }
        }

        public VFXEventHandlerType onEndCB;

        protected CardManager cardManager;
        protected GameBoard board;
        protected SoundManager soundManager;
        protected VFXManager vfxManager;
        protected UIPanel majorEffectPanel;

        private float lastTokenTime;
        protected float totalTime;

        /// <summary>
        /// Callbacks keyed by seconds elapsed since StartFX. Keys are unique, so registering a
        /// second callback at an existing time throws, as Dictionary.Add does.
        /// </summary>
        protected Dictionary<float, VFXEventHandlerType> tokens = new Dictionary<float, VFXEventHandlerType>();

        /// <summary>
        /// Starts true and is cleared by StartFX. UpdateMajor starts a queued major effect only
        /// while this is true, so replaying one needs it set again.
        /// </summary>
        public bool ShouldPlay { get; set; }

        public VFX()
        {
            IsMajor = false;
            IsActive = false;
            IsQueued = false;
            ShouldPlay = true;

			// The shared services are captured at construction, so an effect must be created after
			// GameManager and ReferenceManager hold them.
			cardManager = GameManager.CardManager;
            board = GameManager.GameBoard;
			soundManager = GameManager.SoundManager;
			vfxManager = GameManager.VFXManager;
            majorEffectPanel = ReferenceManager.Object.MajorEffectsPanel;
        }

        public void RegisterTokenAtTime(float time, VFXEventHandlerType cb)
        {
            tokens.Add(time, cb);
        }

        public void UnregisterToken(VFXEventHandlerType cb)
        {
            if (tokens.ContainsValue(cb))
            {
                // Removes only the first time found holding cb; the -1 sentinel means a callback
                // registered at a negative time is not removed here.
                float removalKey = -1;
                foreach (float key in tokens.Keys)
                {
                    if (tokens[key] == cb)
                    {
                        removalKey = key;
                        break;
                    }
                }

                if (removalKey >= 0)
                {
                    tokens.Remove(removalKey);
                }
            }

        }

        protected void ResolveTokens(float time)
        {
            // Fires each token whose time lies in (lastTokenTime, time], in no guaranteed order.
            // Example: a token at 0.5 with frames of 0.3 fires on the second update, when time
            // reaches 0.6. Callbacks must not add or remove tokens here, since the dictionary is
            // being enumerated.
            foreach (float key in tokens.Keys)
            {
                if (key > lastTokenTime && key <= time)
                {
                    tokens[key](this);
                }
            }

            lastTokenTime = time;
        }

        public virtual void LoadContent()
        {
        }
        public virtual void UnloadContent()
        {
        }
        public void QueueFX()
        {
            IsQueued = true;
        }
        public void StartFX()
        {
            totalTime = 0;
            // Starting at -1 rather than 0 keeps a token registered at time 0 eligible on the
            // first update.
            lastTokenTime = -1;

            IsActive = true;
            MarkForDeletion = false;
            IsQueued = false;
            ShouldPlay = false;

            Start();
        }
        public Results UpdateFX(float deltaTime)
        {
            // Time advances before tokens resolve, so tokens due this frame fire before the
            // subclass Update.
            totalTime += deltaTime;

            ResolveTokens(totalTime);

            return Update(deltaTime);
        }
        public void EndFX()
        {
            // Subclass End runs first; then the flags clear, the major end is reported, tokens are
            // dropped, and onEndCB fires last and sees the effect already inactive. Because tokens
            // are cleared, a replayed effect must register them again.
            End();

            IsActive = false;
            IsQueued = false;

            if (IsMajor)
            {
                GameplayScreen.MajorVisualEffectEnd();
            }

            tokens.Clear();

            if (onEndCB != null)
            {
                onEndCB(this);
            }
        }
        protected abstract void Start();
        protected abstract Results Update(float deltaTime);
        protected abstract void End();
    }

    /// <summary>
    /// At most one major effect plays at a time; null lets UpdateMajor start the queue's head.
    /// </summary>
    private VFX majorActiveEffect;
    /// <summary>
    /// Set for the length of either update loop, so EndVFX and EndAllVFX only flag active effects
    /// instead of changing the collections being walked.
    /// </summary>
    private bool isInUpdate;


    private List<VFX> minorActiveEffects = new List<VFX>();
    private List<VFX> majorQueuedEffects = new List<VFX>();
    
    public VFXManager()
    {
    }

    public void AddEffect(VFX vfx)
    {
        if (vfx != null)
        {
            if (vfx.IsMajor)
            {
                // A major effect already playing or queued is ignored, so MajorVisualEffectBegin
                // is not called twice for it.
                if (majorActiveEffect != vfx && !majorQueuedEffects.Contains(vfx))
                {
                    majorQueuedEffects.Add(vfx);
                    vfx.QueueFX();

                    GameplayScreen.MajorVisualEffectBegin();
                }
            }
            else
            {
                if (!minorActiveEffects.Contains(vfx))
                {
                    // Minor effects start at once, without the ShouldPlay check that majors go
                    // through.
                    minorActiveEffects.Add(vfx);
                    vfx.StartFX();
                }
            }
        }
        else
        {
            Debug.LogError("Attempting to add a VFX that is null.");
        }
    }

    public void UpdateMinor(float deltaTime)
    {
        isInUpdate = true;
        for (int e = 0; e < minorActiveEffects.Count; ++e)
        {
            // MarkForDeletion is tested first, so a flagged effect ends without one more Update.
            // Stepping e back after RemoveAt visits the element that shifted into this slot.
            if (minorActiveEffects[e].MarkForDeletion || minorActiveEffects[e].UpdateFX(deltaTime) == VFX.Results.Done)
            {
                minorActiveEffects[e].EndFX();
                minorActiveEffects.RemoveAt(e);
                --e;
            }
        }
        isInUpdate = false;
    }

    public void UpdateMajor(float deltaTime)
    {
        isInUpdate = true;
        // At most one effect starts per call, and only if the head's ShouldPlay is set, so a head
        // with it cleared holds back the whole queue. A newly started effect is also updated in
        // this same call with this deltaTime.
        if (majorActiveEffect == null && majorQueuedEffects.Count > 0 && majorQueuedEffects[0].ShouldPlay)
        {
            majorActiveEffect = majorQueuedEffects[0];
            majorQueuedEffects.RemoveAt(0);
            majorActiveEffect.StartFX();
        }

        if (majorActiveEffect != null)
        {
            if (majorActiveEffect.MarkForDeletion || majorActiveEffect.UpdateFX(deltaTime) == VFX.Results.Done)
            {
                majorActiveEffect.EndFX();
                majorActiveEffect = null;
            }
        }

        isInUpdate = false;
    }

    public void EndVFX(VFX effect)
    {
        // Removing a queued effect does not call EndFX, so no end callback follows for it; only
        // its MajorVisualEffectBegin is balanced here.
        if (majorQueuedEffects.Contains(effect))
        {
            majorQueuedEffects.Remove(effect);
            GameplayScreen.MajorVisualEffectEnd();
        }
        else if (isInUpdate)
        {
            // During an update only the flag is set; the running loop ends the effect when it
            // reaches it, this pass or the next.
            effect.MarkForDeletion = true;
        }
        else if (majorActiveEffect == effect)
        {
            majorActiveEffect.EndFX();
            majorActiveEffect = null;
        }
        else
        {
            // Anything else is treated as minor: EndFX runs even if the effect is not in the minor
            // list.
            effect.EndFX();
            minorActiveEffects.Remove(effect);
        }
        
    }

    public void EndAllVFX()
    {
        // Inside an update, active effects are only flagged for the loops to end, but queued
        // majors are dropped at once with one MajorVisualEffectEnd each, since they never reach
        // EndFX.
        if (isInUpdate)
        {
            foreach (VFX vfx in minorActiveEffects)
            {
                vfx.MarkForDeletion = true;
            }
            if (majorActiveEffect != null)
            {
                majorActiveEffect.MarkForDeletion = true;
            }

            for (int q = 0; q < majorQueuedEffects.Count; ++q)
            {
                GameplayScreen.MajorVisualEffectEnd();
            }
            majorQueuedEffects.Clear();
        }
        else
        {
            foreach (VFX vfx in minorActiveEffects)
            {
                vfx.EndFX();
            }
            minorActiveEffects.Clear();

            if (majorActiveEffect != null)
            {
                majorActiveEffect.EndFX();
                majorActiveEffect = null;
            }

            for (int q = 0; q < majorQueuedEffects.Count; ++q)
            {
                GameplayScreen.MajorVisualEffectEnd();
            }
            majorQueuedEffects.Clear();
        }
    }

    public bool AreMajorEffectsQueued()
    {
        return majorQueuedEffects.Count > 0;
    }

    public bool AreMajorEffectsPlaying
    {
        get
        {
            // Counts queued effects as well, so this stays true while a major effect waits on
            // ShouldPlay.
            return majorActiveEffect != null || AreMajorEffectsQueued();
        }
    }
}
