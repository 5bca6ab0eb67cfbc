/*
 * Runs the reverse scoring animation. ReverseScoringVFX shows a prefab whose
 * ReverseScoringController plays its clip at a speed that makes it last ten seconds. Each Update
 * pauses the clip while a major effect is showing or the game is paused, and resumes it
 * afterwards. The effect ends when ReverseScoring.IsActive goes false. The controller copies three
 * serialized wick lengths into sprite heights on each Update, including in edit mode.
 */
using UnityEngine;

using static Utility;

[ExecuteInEditMode]
public class ReverseScoringController : MonoBehaviour
{
	[SerializeField]
	private new Animation animation;
	[SerializeField]
	private UISprite wick1Sprite;
	[SerializeField]
	private UISprite wick2Sprite;
	[SerializeField]
	private UISprite wick3Sprite;

	[SerializeField]
	private float wick1Length;
	[SerializeField]
	private float wick2Length;
	[SerializeField]
	private float wick3Length;

	private AnimationState state;
	private float playbackRate = 1f;

	public void Activate( float time )
	{
		enabled = true;

		string name = animation.clip.name;
		state = animation[ name ];

		// Speed scales the clip so that it spans the requested time. For example, a 5-second clip
		// with a time of 10 gives a rate of 0.5.
		playbackRate = state.length / time;
		Resume();
	} // end Activate

	public void Pause()
	{
		state.speed = 0f;
	} // end Pause

	public void Resume()
	{
		state.speed = playbackRate;
	} // end Resume

	private void Update()
	{
		// Casting truncates, so a length of 12.9 gives a height of 12.
		wick1Sprite.height = (int)wick1Length;
		wick2Sprite.height = (int)wick2Length;
		wick3Sprite.height = (int)wick3Length;
	} // end Update
} // end class ReverseScoringController

public class ReverseScoringVFX : VFXManager.VFX
{
	private GameObject gameObject;
	private ReverseScoringController script;

	private bool isPaused;

	protected override void Start()
	{
		gameObject.SetActive( true );
		script.Activate( 10f );
		isPaused = false;
	} // end Start

	protected override Results Update(float deltaTime)
	{
		bool shouldBePaused = GameplayScreen.IsInMajorEffectState || GameManager.TimeManager.IsGamePaused;
		// isPaused records the last state applied, so Pause and Resume are called only when that
		// state changes, not on every frame.
		if ( !isPaused && shouldBePaused )
		{
			isPaused = true;
			script.Pause();
		} // end if
		else if ( isPaused && !shouldBePaused )
		{
			isPaused = false;
			script.Resume();
		} // end else if

		return ReverseScoring.IsActive ? Results.Continue : Results.Done;
	}

	protected override void End()
	{
		gameObject.SetActive( false );
	} // end End

	public override void LoadContent()
	{
		GameObject parentObject = ReferenceManager.Object.MajorEffectsPanel.cachedGameObject;
		GameObject prefab = ReferenceManager.Prefab.ReverseScoring_Effect;

		gameObject = NGUITools.AddChild( parentObject, prefab );
		script = gameObject.GetComponentInChildren<ReverseScoringController>();
		gameObject.SetActive( false );
	} // end LoadContent

	public override void UnloadContent()
	{
		Object.Destroy( gameObject );
		gameObject = null;
		script = null;
	} // end UnloadContent
}
