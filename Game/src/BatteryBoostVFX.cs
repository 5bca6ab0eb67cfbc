/*
 * Shows a battery boost animation under the major effects panel and ends when its script reports
 * completion. BatteryBoostVFX instantiates the prefab in LoadContent, which must come before
 * Start. Start then calls Activate, and Update polls IsDone, which only OnAnimEnd sets to true.
 */
using UnityEngine;

public class BatteryBoostScript : MonoBehaviour
{
    public SpriteAnimation animator;
    public ParticleSystem intakeParticles;

    public bool IsDone { get; private set; }
    private void Awake()
    {
        this.IsDone = false;
    }
    public void Activate()
    {
        this.animator.Play(1f);
        // Cleared after playback starts, so a reused object begins each run as not done.
        this.IsDone = false;
    }
    public void StartIntake()
    {
        this.intakeParticles.Play();
    }
    public void OnAnimEnd()
    {
        IsDone = true;
    }
}
public class BatteryBoostVFX : VFXManager.VFX
{
    private GameObject gameObject;
    private BatteryBoostScript boost;

    public BatteryBoostVFX()
    {
        IsMajor = true;
    }

    protected override void Start()
    {
        this.gameObject.SetActive(true);
        this.boost.Activate();
    }
    protected override Results Update(float deltaTime)
    {
        // Ends on the first Update after OnAnimEnd has run.
        return this.boost.IsDone ? Results.Done : Results.Continue;
    }
    protected override void End()
    {
        this.gameObject.SetActive(false);
    }
    public override void LoadContent()
    {
        GameObject parent = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
        GameObject objPrefab = ReferenceManager.Prefab.BatteryBoost_Battery;
        this.gameObject = NGUITools.AddChild(parent, objPrefab);
        // Searches children too, so the script may sit on any object inside the prefab.
        this.boost = this.gameObject.GetComponentInChildren<BatteryBoostScript>();
        this.gameObject.SetActive(false);
    }
    public override void UnloadContent()
    {
        Object.Destroy(this.gameObject);
        this.gameObject = null;
        this.boost = null;
    }
}
