/*
 * Plays one card's clear animation. Activate records the card, its starting transform and the
 * clear type, picks a velocity or target scale, raises the card and enables the component. Update
 * then runs the per-type step each frame until the step reports Done or the clock reaches maxTime.
 * Deactivate snaps the card to endLocation, restores its scale, lowers it, resets its opacity and
 * disables itself. ClearComponentActive reports true on activation and false on deactivation. The
 * swipe, fall, explode, shrink and expand steps always continue, so only the maxTime check ends
 * them; the front-and-center step walks through stages and ends itself.
 */
using UnityEngine;

public class CardClearComponent : MonoBehaviour
{
    private enum Results
    {
        Continue = 0,
        Done = 1
    }
    
    public float maxTime = 1.0f;
    public float swipeRate = 64.0f;
    public float gravity = -9.8f;
    public Vector2 fallInitSpeed = new Vector2(2.0f, 8.0f);
    public float explodeSpeed = 16.0f;
    public float shrinkScaleMultiplier = 0.25f;
    public float expandScaleMultiplier = 2.0f;
    public float frontAndCenterScaleMultiplier = 1.5f;
    public float frontAndCenterMoveTime = 0.1f;
    public float frontAndCenterStayTime = 0.1f;
    public float frontAndCenterFadeTime = 0.1f;

    /// <summary>
    /// Activate's index picks one of these for Explode: left, up-left, up, up-right or right. For
    /// example, (-1,1,0) normalized is about (-0.71,0.71,0); times the default explodeSpeed of 16,
    /// that is about 11.3 units per second on each axis.
    /// </summary>
    private static Vector3[] explodeDirections = new Vector3[]
    {
        new Vector3(-1, 0, 0),
        new Vector3(-1, 1, 0),
        new Vector3(0, 1, 0),
        new Vector3(1, 1, 0),
        new Vector3(1, 0, 0),
    };

    /// <summary>
    /// Target of the FrontAndCenter move; Activate overwrites its z with the card's own depth, so
    /// the move changes only x and y.
    /// </summary>
    private Vector3 boardCenter = new Vector3(0, 41f, 0);

    private Card card;
    private CardClearTypes clearType;
    private CardClearSwipeDirections swipeDir;
    private int ranData;
    private int stage;
    /// <summary>
    /// Clock for the current stage; NextStage resets it, which also restarts the maxTime check in
    /// Update.
    /// </summary>
    private float totalTime;
    private Vector3 startLocation;
    private Vector3 endLocation;
    private Vector3 velocity;
    private Vector3 endScale;
    private Vector3 startScale;
    private VFXManager.VFX visualFX;

    public event System.Action<bool> ClearComponentActive;

    delegate Results UpdateFuncType(float deltaTime);
    private UpdateFuncType[] clearFuncs;

    public CardClearComponent()
    {
        // Update indexes this array by the integer value of clearType, so the slot order must
        // follow the numeric values of CardClearTypes.
        clearFuncs = new UpdateFuncType[6];
        clearFuncs[0] = new UpdateFuncType(SwipeUpdate);
        clearFuncs[1] = new UpdateFuncType(FallUpdate);
        clearFuncs[2] = new UpdateFuncType(ExplodeUpdate);
        clearFuncs[3] = new UpdateFuncType(ShrinkUpdate);
        clearFuncs[4] = new UpdateFuncType(ExpandAndFadeUpdate);
        clearFuncs[5] = new UpdateFuncType(FrontAndCenterUpdate);
    }

    public  void Activate(Card _card, int index, CardClearTypes clear, CardClearIntensityTypes intense, CardClearSwipeDirections dir, Vector3 end, VFXManager.VFX fx)
    {
        //intensity doesn't do anyting right now (from original clear component)
        card = _card;
        clearType = clear;
        totalTime = 0.0f;
        endLocation = end;
        swipeDir = dir;

        startLocation = gameObject.transform.localPosition;
        // endScale starts equal to startScale, so clear types that don't set it keep the card's
        // size.
        endScale = startScale = gameObject.transform.localScale;
        stage = 0;
        visualFX = fx;

        switch (clearType)
        {
            case CardClearTypes.Swipe:
                {
                    velocity = Vector3.zero;
                    break;
                }
            case CardClearTypes.Fall:
                {
                    // With the default fallInitSpeed, x is drawn from -2 to 2 and y from 7.2 to
                    // 8.8, so the card rises first and then gravity pulls it down.
                    velocity = new Vector3(UnityEngine.Random.Range(-fallInitSpeed.x, fallInitSpeed.x),
                                                UnityEngine.Random.Range(0.9f * fallInitSpeed.y, 1.1f * fallInitSpeed.y),
                                                0);
                    break;
                }
            case CardClearTypes.Explode:
                {
                    velocity = explodeDirections[index].normalized * explodeSpeed;
                    break;
                }
            case CardClearTypes.Shrink:
                {
                    endScale = startScale * shrinkScaleMultiplier;
                    break;
                }
            case CardClearTypes.ExpandAndFade:
                {
                    endScale = startScale * expandScaleMultiplier;
                    break;
                }
            case CardClearTypes.FrontAndCenter:
                {
                    endScale = startScale * frontAndCenterScaleMultiplier;
                    break;
                }
            default:
                {
                    Debug.LogError("Unhandled clear type.");
                    velocity = Vector3.zero;
                    break;
                }
        }

        // Raise the card above all others before clearing
        card.RaiseCard();

        boardCenter.z = gameObject.transform.localPosition.z;
        // Enabling the component starts the per-frame Update calls; Deactivate turns them off
        // again.
        enabled = true;

        if (ClearComponentActive != null)
        {
            ClearComponentActive(enabled);
        }
    }

    public void Deactivate(bool callEvent)
    {
        // Whichever path the animation took, the card ends at endLocation with its original scale.
        gameObject.transform.localPosition = endLocation;
        gameObject.transform.localScale = startScale;

        // Now lower this card back where it belongs
        card.LowerCard();
        card.SetTransparency(1f);
        enabled = false;

        // Passing false ends the animation without telling the card that its clear animation
        // finished.
        if (callEvent)
        {
            card.ClearAnimationDone();
        }

        if (ClearComponentActive != null)
        {
            ClearComponentActive(enabled);
        }
    }

    void LerpScale(float t, float t0, float t1, Vector3 s0, Vector3 s1)
    {
        float x = Utility.Lerp(t, t0, t1, s0.x, s1.x);
        float y = Utility.Lerp(t, t0, t1, s0.y, s1.y);
        // Only x and y are interpolated; z keeps the start value.
        gameObject.transform.localScale = new Vector3(x, y, s0.z);
    }

    void NextStage()
    {
        stage++;
        totalTime = 0;
    }

    void TriggerVisualFX()
    {
        if (visualFX != null)
        {
            GameManager.VFXManager.AddEffect(visualFX);
        }
    }

    Results SwipeUpdate(float deltaTime)
    {
        Vector3 delta = Vector3.zero;

        switch (swipeDir)
        {
            case CardClearSwipeDirections.Up:
                {
                    delta.y = 1;
                    break;
                }
            case CardClearSwipeDirections.Down:
                {
                    delta.y = -1;
                    break;
                }
            case CardClearSwipeDirections.Left:
                {
                    delta.x = -1;
                    break;
                }
            case CardClearSwipeDirections.Right:
                {
                    delta.x = 1;
                    break;
                }
            default:
                {
                    Debug.LogError("Unhandled swipe direction.");
                    delta.y = 1;
                    break;
                }
        }
        
        // Example: a swipeRate of 64 at 60 frames per second moves the card about 1.07 units per
        // frame.
        delta *= (swipeRate * deltaTime);
        gameObject.transform.Translate(delta);

        return Results.Continue;
    }

    Results FallUpdate(float deltaTime)
    {
        float dt = Time.deltaTime;
        Vector3 a = Vector3.zero;
        a.y = gravity;
        // Constant-acceleration step: the displacement is v*dt + a*dt²/2, and the velocity then
        // gains a*dt.
        Vector3 delta = velocity * dt + .5f * a * dt * dt; 
        gameObject.transform.Translate(delta); 
        velocity += a * dt;

        return Results.Continue;
    }

    Results ExplodeUpdate(float deltaTime)
    {
        gameObject.transform.Translate(velocity * deltaTime);

        return Results.Continue;
    }

    Results ShrinkUpdate(float deltaTime)
    {
        // Scale reaches endScale as totalTime reaches maxTime; at that point Update deactivates
        // the card and startScale is restored.
        LerpScale(totalTime, 0, maxTime, startScale, endScale);

        return Results.Continue;
    }

    Results ExpandAndFadeUpdate(float deltaTime)
    {
        LerpScale(totalTime, 0, maxTime, startScale, endScale);

        // Opacity goes from 1 at time 0 to 0 at maxTime.
        card.SetTransparency(Utility.Lerp(totalTime, 0, maxTime, 1f, 0f));

        return Results.Continue;
    }

    Results FrontAndCenterUpdate(float deltaTime)
    {
        // A stage advances only on a frame where its timer has passed its limit, so with the
        // defaults each stage lasts about 0.1 s plus one frame. After stage 2, stage 3 returns
        // Done.
        switch (stage)
        {
            case 0: /// Stage 0: Move to center
                {
                    if (totalTime >= frontAndCenterMoveTime)
                    {
                        NextStage();
                        TriggerVisualFX();
                    }
                    else
                    {
                        LerpScale(totalTime, 0, maxTime, startScale, endScale);
                        // Position runs from startLocation to boardCenter across
                        // frontAndCenterMoveTime.
                        gameObject.transform.localPosition = Utility.LerpVector(totalTime, 0, frontAndCenterMoveTime, startLocation, boardCenter);
                    }
                    break;
                }
            case 1: /// Stage 1: Wait a bit
                {
                    if (totalTime >= frontAndCenterStayTime)
                    {
                        NextStage();
                    }
                    break;
                }
            case 2: /// Stage 2: Fade away
                {
                    if (totalTime >= frontAndCenterFadeTime)
                    {
                        NextStage();
                    }
                    else
                    {
                        // The clamp keeps t inside the fade span before the opacity lerp.
                        float t = Mathf.Clamp(totalTime, 0, frontAndCenterFadeTime);
                        float trans = Utility.Lerp(t, 0, frontAndCenterFadeTime, 1f, 0f);
                        card.SetTransparency(trans);
                    }
                    break;
                }
            default: /// Stage ?: Invalid stage. Tell Update function to end things.
                {
                    return Results.Done;
                }
        }
        
        return Results.Continue;
    }

    void Update()
    {
        totalTime += Time.deltaTime;

        // This check runs before the step, so a step never sees a totalTime at or beyond maxTime.
        if (totalTime >= maxTime)
        {
            // Force a deactivation.
            Deactivate(true);
        }
        else
        {
            // Done from a step ends the clear the same way a timeout does, including notifying the
            // card.
            if (clearFuncs[(int)clearType].Invoke(Time.deltaTime) == Results.Done)
            {
                Deactivate(true);
            }
        }
    }
}
