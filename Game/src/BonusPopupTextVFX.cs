/*
 * Shows a floating bonus label, such as "+25", that starts at a world position and finishes when
 * its FlyoutLabel reports done. Labels come from a static pool of four, which LoadContentStatic
 * must create before any Start. Start takes a label, positions it and hooks its onDone event. End
 * unhooks the event and returns the object to the pool.
 */
using UnityEngine;

class BonusPopupTextVFX : VFXManager.VFX 
{
    #region Constants

    private const float Y_DELTA = -50.0f;
    private const float Z_VALUE = -1.0f;

    #endregion

    #region private member variables

    private string              text        = string.Empty;
    private Vector3             location    = Vector3.zero;
    private GameObject          gameObject  = null;
    private FlyoutLabel         flyoutLabel = null;
    private bool                isDone      = false;

    #endregion

    #region Static Member Variables

    private static Utility.GameObjectPool objPool = null;

    #endregion

    #region Constructors

    public BonusPopupTextVFX(int bonus)
    {
        // For a bonus of 25 the text is "+25", and the position is the multiplier meter's world
        // location.
        this.text       = "+" + bonus;
        this.location   = UIManager.MultiplierMeterLocation;
    }
    
    public BonusPopupTextVFX(Card card, int bonus)
    {
        this.text       = "+" + bonus;
        this.location   = card.WorldPosition;
    }

    public BonusPopupTextVFX(Vector3 loc, int bonus, bool usePlusSign)
    {
        // A bonus of 3 reads "+3" with the plus sign and "x3" without it.
        text = usePlusSign ? "+" : "x";
        text += bonus;
        this.location = loc;
    }

    public BonusPopupTextVFX(Vector3 loc, string bonus)
    {
        this.text = bonus;
        this.location = loc;
    }
    #endregion


    #region Eased Functions
    
    protected override void Start()
    {   
        this.gameObject             = objPool.GetFree();
        this.gameObject.SetActive(true);
        this.flyoutLabel            = gameObject.GetComponent<FlyoutLabel>();
        // Placed in world space first; the local position is then shifted 50 units down by
        // Y_DELTA, with z set to -1.
        this.gameObject.transform.position = this.location;
        Vector3 pos                 = this.gameObject.transform.localPosition;
        pos.y += Y_DELTA;
        pos.z = -1;
        this.gameObject.transform.localPosition = pos;

        this.isDone                 = false;

        // Attached before Activate so the handler is in place for the whole run.
        this.flyoutLabel.onDone += OnDone;
        this.flyoutLabel.Activate(text, 200);
    }

    private void OnDone()
    {
        this.isDone = true;
    }

    protected override Results Update(float deltaTime)
    {
        return this.isDone ? Results.Done : Results.Continue;
    }

    protected override void End()
    {
        // Pooled labels are reused, so the handler must be detached here or it would stay on the
        // label for later effects.
        this.flyoutLabel.onDone -= OnDone;
        this.flyoutLabel = null;
        // Nulls the gameObject field through the ref parameter.
        objPool.Recycle(ref this.gameObject);
    }
    
    #endregion

    public static void LoadContentStatic()
    {
        GameObject labelPrefab = ReferenceManager.Prefab.FlyoutLabel_Bonus;
        objPool = new Utility.GameObjectPool(labelPrefab, 4, ReferenceManager.Object.MajorEffectsPanel.cachedGameObject);
    }
    public static void UnloadContentStatic()
    {
        objPool.ReleaseAll();
        objPool = null;
    }
} //end BonusPopupTextVFX
