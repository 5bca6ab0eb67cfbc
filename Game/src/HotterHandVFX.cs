/*
 * Keeps the VFX queue occupied as a major effect until OnHotterHandIntroComplete is called, and it
 * draws nothing itself. Start resets the flag, so the completion call must come after Start.
 */
using UnityEngine;
using static Utility;

class HotterHandVFX : VFXManager.VFX
{
    private bool isHotHandIntroComplete;
   
	public HotterHandVFX()
	{
        this.IsMajor = true;
	}

	protected override void Start()
	{
        this.isHotHandIntroComplete = false;
	}

    protected override Results Update(float deltaTime)
    {
        return this.isHotHandIntroComplete ? Results.Done : Results.Continue;
    }

	protected override void End()
	{
    }
    public void OnHotterHandIntroComplete()
    {
        this.isHotHandIntroComplete = true;
    }
}
