/*
 * Plays a one-shot bomb detonation particle effect at a chosen spot and runs a callback when it
 * ends. LoadContent creates the particle object under the major effects panel and records the
 * particle system's duration. Start places and plays it. Update finishes on whichever comes first,
 * that duration or the particles stopping.
 */
using System;
using UnityEngine;

public class BombVFX : VFXManager.VFX
{
    GameObject gameObject;
    ParticleSystem particles;
    Action onEndAction;
    float duration;

    public Vector3 location;//set this to the location before calling VFXManager.Create(bombEffect)
    public BombVFX(Action onEnd)
    {
        IsMajor = true;
        onEndAction = onEnd;
    }
    protected override void Start()
    {
        ShouldPlay = true;
        
        // location is applied as a local position under the major effects panel.
        this.gameObject.transform.localPosition = this.location; 
        this.gameObject.SetActive(true);
        this.particles.Play();
    }
    protected override Results Update(float deltaTime)
    {
        // totalTime comes from the base class; duration was copied from the particle system in
        // LoadContent.
        if (totalTime >= duration)
        {
            return Results.Done;
        }
        else if (this.particles.isStopped || !this.particles.isPlaying)
        {
            return Results.Done;
        }
        else
        {
            return Results.Continue;
        }
    }
    protected override void End()
    {
        this.particles.Stop();
        this.gameObject.SetActive(false);
        // A null callback is allowed and simply skipped.
        if(this.onEndAction != null)
        {
            this.onEndAction();
        }
    }
    public override void LoadContent()
    {
        GameObject particlePrefab = ReferenceManager.Prefab.BombDetonate;
        gameObject = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, particlePrefab);
        particles = gameObject.GetComponentInChildren<ParticleSystem>();
        this.duration = particles.duration;

        gameObject.SetActive(false);
    }
    public override void UnloadContent()
    {
        // The null check lets UnloadContent run twice, or before LoadContent, without error.
        if (gameObject != null)
        {
            GameObject.Destroy(gameObject);
            gameObject = null;
            particles = null;
        }
    }
}
