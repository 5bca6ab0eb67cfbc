/*
 * Relays animation events: TokenHandler invokes the callback given to Initialize, so Initialize
 * must come first, and OnAnimEnd stops the animator.
 */
using UnityEngine;

public class CardgasmExtenderScript : MonoBehaviour
{
	public SpriteAnimation animator;
	public GameObject intake;
	public GameObject expel;

	private System.Action animationCallback;

	public void Initialize( System.Action animCB )
	{
		animationCallback = animCB;
	}

	void Awake()
	{
	}

	public void TokenHandler()
	{
		animationCallback();
	}

	public void OnAnimEnd()
	{
		animator.Stop();
	}
}
