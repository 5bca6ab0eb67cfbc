/*
 * Drops a meteor on each card of a chosen suit, applies the caller's effect at impact, and leaves
 * a smoldering overlay on the card. Initialize must supply the suit and the card list before
 * Start, which runs one coroutine per card. Each coroutine removes its card from the shared list
 * when it finishes, and Update reports Done once the list is empty. End then adds smolder to every
 * inactive card of that suit. When gameplay ends, smolders are hidden at once or as soon as their
 * card turns face down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Utility;

class HotSuitVFX : VFXManager.VFX
{
	private class Smolder
	{
		public GameObject gameObject;
		public UIWidget[] widgets;
		public Card card;

		public Smolder(GameObject gObj)
		{
			gameObject = gObj;
			widgets = gameObject.GetComponentsInChildren<UIWidget>(includeInactive: true);
			card = null;
		}
	}

	/// <summary>
	/// The capacity of 13 matches the objects made in LoadContent, and numObjectsUsed indexes the
	/// next one to hand out.
	/// </summary>
	private List<Smolder> smolders = new List<Smolder>(13);
	/// <summary>
	/// This is the caller's own list, and the strike coroutines shrink it as they finish.
	/// </summary>
	private List<Card> affectedCards;

	private System.Action<Card> applyEffect;
	private System.Action onMeteorComplete;

	private int minSpeed = 900;
	private int maxSpeed = 1600;
	private CardType affectedSuit;
	private int numObjectsUsed;


	public HotSuitVFX(System.Action<Card> applyEffect, System.Action onMeteorComplete)
	{
		IsMajor = true;
		this.applyEffect = applyEffect;
		this.onMeteorComplete = onMeteorComplete;
	}


	#region VFX

	protected override void Start()
	{
		foreach (Card card in affectedCards)
		{
			// Each card gets its own coroutine, so the strikes run side by side, each at its own
			// random speed.
			CoroutineRunner.RunCoroutine(MeteorStrikeCoroutine(card));
		}
	}


	protected override Results Update(float deltaTime)
	{
		// An empty list means Done on the first Update.
		return (affectedCards.Count > 0) ? Results.Continue : Results.Done;
	}


	protected override void End()
	{
		// Look through all cards, and add smolder to all cards that are the current affected suit
		// This can catch cards that were not being affected when the Hot Suit was activated, but they got triggered to be the hot
		// suit while the smoldering animation was taking place (if they were the last card placed to start the 5-in-a-row for example)
		foreach (Card card in cardManager.InactiveCards)
		{
			if (card.Type == affectedSuit)
			{
				AddSmolder(card);
			}
		}
	}


	public override void LoadContent()
	{
		GameObject prefab = ReferenceManager.Prefab.HotSuit_ActivatedCard;
		for (int i = 0; i < 13; i++)
		{
			GameObject smolder = NGUITools.AddChild(ReferenceManager.Object.BoardObject, prefab);
			smolder.SetActive(false);
			smolders.Add(new Smolder(smolder));
		}
		numObjectsUsed = 0;

		// The handler is subscribed here and removed in UnloadContent, so it lives exactly as long
		// as the loaded content.
		GameplayScreen.GameplayEnded += RegisterSmoldersForDisable;
	}
	
	public override void UnloadContent()
	{
		for (int i = 0; i < smolders.Count; i++)
		{
			UnityEngine.Object.Destroy(smolders[i].gameObject);
		}
		smolders.Clear();
		numObjectsUsed = 0;

		affectedCards = null;
		applyEffect = null;
		onMeteorComplete = null;

		GameplayScreen.GameplayEnded -= RegisterSmoldersForDisable;
	}

	#endregion


	public void Initialize(CardType affectedSuit, List<Card> affectedCards)
	{
		this.affectedSuit = affectedSuit;
		this.affectedCards = affectedCards;
	}


	private IEnumerator MeteorStrikeCoroutine(Card cardToStrike)
	{
		// Each strike calls MajorVisualEffectBegin here and MajorVisualEffectEnd at its end, so
		// the calls stay paired when several strikes overlap.
		GameplayScreen.MajorVisualEffectBegin();

		GameObject meteorPrefab = ReferenceManager.Prefab.Meteor;
		GameObject meteorObj = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, meteorPrefab);
		Transform meteorTrans = meteorObj.transform;
		// Setting the world position and then reading localPosition converts the card's position
		// into the panel's local space.
		meteorTrans.position = cardToStrike.WorldPosition;
		Vector3 targetPos = meteorTrans.localPosition;
		targetPos.z = 0.0f;

		// The meteor starts one screen width right and one screen height up from the target in
		// local units, so on a 1280x720 screen it starts at target + (1280, 720).
		Vector3 currentPos = targetPos;
		currentPos.x += Screen.width;
		currentPos.y += Screen.height;

		GameManager.SoundManager.PlaySound("HotSuitFireballFly");
		// The speed is in local units per second and is drawn once per meteor. The int overload of
		// Range excludes its maximum, so the speed falls between 900 and 1599.
		int speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
		// MoveTowards lands exactly on the target, which is why the exact != comparison ends the
		// loop.
		while (currentPos != targetPos)
		{
			float delta = speed * Time.deltaTime;
			currentPos = Vector3.MoveTowards(currentPos, targetPos, delta);
			meteorTrans.localPosition = currentPos;
			yield return null;
		}
		UnityEngine.Object.Destroy(meteorObj);
		GameManager.SoundManager.PlaySound("HotSuitFireballLand");
		
		// The caller's effect is applied at impact, before the smolder and the small explosion
		// appear.
		applyEffect(cardToStrike);

		AddSmolder(cardToStrike);

		GameObject nukePrefab = ReferenceManager.Prefab.Nuke_Small;
		GameObject nukeObj = NGUITools.AddChild(ReferenceManager.Object.MajorEffectsPanel.cachedGameObject, nukePrefab);
		nukeObj.transform.position = cardToStrike.WorldPosition;

		Vector3 position = nukeObj.transform.localPosition;
		position.z = 0.0f;
		nukeObj.transform.localPosition = position;

		ParticleSystem particle = nukeObj.GetComponentInChildren<ParticleSystem>();
		// The small nuke plays at double speed, and the coroutine waits for it to finish before
		// reporting completion.
		particle.playbackSpeed = 2.0f;
		particle.Play();
		while (particle.isPlaying)
		{
			yield return null;
		}
		UnityEngine.Object.Destroy(nukeObj);
		
		onMeteorComplete();
		// Removing the card is what lets Update return Done once every strike has finished.
		affectedCards.Remove(cardToStrike);

		GameplayScreen.MajorVisualEffectEnd();
	}


	private void AddSmolder(Card affectedCard)
	{
		GameObject cardGameObj = affectedCard.UnityObject;
		// Smolders are handed out in order and numObjectsUsed is never lowered, so only 13 can be
		// placed per load.
		Smolder smolder = smolders[numObjectsUsed++];
		// The smolder is parented to the card so it follows the card's moves, offset 0.1 along
		// local -z.
		smolder.gameObject.transform.parent = cardGameObj.transform;
		smolder.gameObject.transform.localPosition = -0.1f * Vector3.forward;
		smolder.card = affectedCard;
		affectedCard.AddWidgets(smolder.widgets);
		smolder.gameObject.SetActive(true);
	}

	private void RegisterSmoldersForDisable()
	{
		for (int i = 0; i < smolders.Count; i++)
		{
			if (smolders[i].card != null)
			{
				// Face-down cards lose their smolder now, and face-up cards wait for the state
				// change that turns them face down.
				if (smolders[i].card.FaceDown)
				{
					DisableSmolder(smolders[i]);
				}
				else
				{
					smolders[i].card.CardStateChanged += DisableSmolderOnFaceDown;
				}
			}
		}
	}

	private void DisableSmolderOnFaceDown(Card card, Card.State cardState)
	{
		if (card.FaceDown)
		{
			for (int i = 0; i < smolders.Count; i++)
			{
				if (smolders[i].card == card)
				{
					DisableSmolder(smolders[i]);
					// The handler unsubscribes once the card is face down, so it does not keep
					// firing for that card.
					card.CardStateChanged -= DisableSmolderOnFaceDown;
				}
			}
		}
	}

	private void DisableSmolder(Smolder smolder)
	{
		smolder.card = null;
		smolder.gameObject.SetActive(false);
		// The smolder is put back under the board, so it is no longer tied to the card.
		smolder.gameObject.transform.parent = ReferenceManager.Object.BoardObject.transform;
	}
}
