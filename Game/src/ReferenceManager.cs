/// <summary>
///  Use this class to reference common objects and prefabs 
/// e.g ReferenceManager.Prefabs.Card.
/// </summary>
using UnityEngine;

/// <summary>
/// A MonoBehaviour that holds three serialized containers of scene references; callers reach the
/// references through the containers' static properties, such as ReferenceManager.Prefab.Card,
/// rather than through this component or its fields.
/// </summary>
public class ReferenceManager : MonoBehaviour 
{
	#region inspector fields
	/// <summary>
	/// All three containers are serialized, so Unity builds each one when it loads this component,
	/// and each one's constructor then publishes itself. Nothing in this class reads these fields;
	/// they exist so that the inspector has somewhere to assign the references.
	/// </summary>
	public Prefab prefabs;
	/// <summary>
	/// The type here is the nested ReferenceManager.Object class, not UnityEngine.Object, because
	/// the nested name shadows it inside this class; the same holds for Material on the next line.
	/// </summary>
	[SerializeField] Object objects;
	[SerializeField] Material materials;
	#endregion

	#region initialization

	/// <summary>
	/// A second copy logs an error but still takes over the static field, so the most recent Awake
	/// wins. This only affects ReferenceManager.instance; each nested container keeps its own
	/// static instance set by its constructor.
	/// </summary>
	void Awake() 
	{
		// The duplicate check is the only place in this file where the static field is read.
		if(instance != null)
		{
			Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
		}
		instance = this;
	}

	/// <summary>
	/// Clearing the field lets a later copy start without the duplicate error. It does not clear
	/// the nested containers' static instances, so their getters keep returning the old references
	/// after this component is destroyed.
	/// </summary>
	void OnDestroy() 
	{
		instance = null;
	}
	#endregion

	#region classes
	
	/// <summary>
	/// Serializable, so Unity shows its fields as a foldout under the prefabs field and constructs
	/// it during deserialization.
	/// </summary>
	[System.Serializable]
	public class Prefab
	{
		/// <summary>
		/// Shared by every static getter in this class. It points at the most recently constructed
		/// Prefab, so if more than one Prefab is ever constructed, the getters read only the last
		/// one.
		/// </summary>
		private static Prefab instance;

		/// <summary>
		/// Publishing from the constructor is what makes the static getters work. Reading any of
		/// them before a Prefab has been constructed dereferences a null instance and throws a
		/// NullReferenceException.
		/// </summary>
		public Prefab()
		{
			instance = this;
		}
		
		#region AutoMatchClear
		/// <summary>
		/// Every entry follows the same pattern: a private serialized field set in the inspector,
		/// paired with a static read-only getter. A getter returns null when its slot was left
		/// empty in the inspector.
		/// </summary>
		[SerializeField] GameObject autoMatchClear_Mesh;
		public static GameObject AutoMatchClear_Mesh{ get { return instance.autoMatchClear_Mesh;}}

		[SerializeField] GameObject autoMatchClear_BigLaser;
		public static GameObject AutoMatchClear_BigLaser{ get { return instance.autoMatchClear_BigLaser;}}

		[SerializeField] GameObject autoMatchClear_Bomb;
		public static GameObject AutoMatchClear_Bomb{ get { return instance.autoMatchClear_Bomb;}}

		[SerializeField] GameObject autoMatchClear_Nuke;
		public static GameObject AutoMatchClear_Nuke{ get { return instance.autoMatchClear_Nuke;}}
		#endregion
		
		#region BatteryBoost
		[SerializeField] GameObject batteryBoost_Battery;
		public static GameObject BatteryBoost_Battery{ get { return instance.batteryBoost_Battery; }}
		#endregion

		#region ClockCraze
		[SerializeField] GameObject clockCraze_Left;
		public static GameObject ClockCraze_Left{ get { return instance.clockCraze_Left; }}

		[SerializeField] GameObject clockCraze_Right;
		public static GameObject ClockCraze_Right{ get { return instance.clockCraze_Right; }}
		#endregion
		
		#region DeucesWild
		[SerializeField] GameObject deucesWild_Spinner;
		public static GameObject DeucesWild_Spinner{ get { return instance.deucesWild_Spinner; }}
		#endregion
		
		#region FinalDrawExtender
		[SerializeField] GameObject finalDrawExtender_Extender;
		public static GameObject FinalDrawExtender_Extender { get { return instance.finalDrawExtender_Extender; }}
		#endregion 
		
		#region HotSuit
		[SerializeField] GameObject hotSuit_ActivatedCard;
		public static GameObject HotSuit_ActivatedCard { get { return instance.hotSuit_ActivatedCard; }}
		#endregion
		
		#region MultiplierDoubler
		[SerializeField] GameObject multiplierDoubler_FireworkProjectile;
		public static GameObject MultiplierDoubler_FireworkProjectile { get { return instance.multiplierDoubler_FireworkProjectile; }}

		[SerializeField] GameObject multiplierDoubler_SparkleExplosion;
		public static GameObject MultiplierDoubler_SparkleExplosion { get { return instance.multiplierDoubler_SparkleExplosion; }}
		#endregion
		
		#region PowerMeterFreeze
		[SerializeField] GameObject powerMeterFreeze_Explode;
		public static GameObject PowerMeterFreeze_Explode { get { return instance.powerMeterFreeze_Explode; }}
		#endregion
		
		#region Projectile
		[SerializeField] GameObject projectile_Sparkle;
		public static GameObject Projectile_Sparkle { get { return instance.projectile_Sparkle; }}
		#endregion
		
		#region PureMultiplier
		[SerializeField] GameObject pureMultiplier_FlyoutLabel;
		public static GameObject PureMultiplier_FlyoutLabel { get { return instance.pureMultiplier_FlyoutLabel; }}
		#endregion
		
		#region ReverseScoring
		[SerializeField] GameObject reverseScoring_Effect;
		public static GameObject ReverseScoring_Effect { get { return instance.reverseScoring_Effect; }}		
		#endregion
		
		#region SuitDestroyer
		[SerializeField] GameObject suitDestroyer_Hammer;
		public static GameObject SuitDestroyer_Hammer { get { return instance.suitDestroyer_Hammer; }}
		#endregion
		
		#region General
		[SerializeField] GameObject boltStrike;
		public static GameObject BoltStrike { get { return instance.boltStrike;}}
		
		[SerializeField] GameObject freezeBolt;
		public static GameObject FreezeBolt { get { return instance.freezeBolt;}}
		
		[SerializeField] GameObject batteryCard_Flyout;
		public static GameObject BatteryCard_Flyout { get { return instance.batteryCard_Flyout; }}
		
		[SerializeField] GameObject bombDetonate;
		public static GameObject BombDetonate { get { return instance.bombDetonate; }}
		
		[SerializeField] GameObject card;
		public static GameObject Card { get { return instance.card; }}
		
		[SerializeField] GameObject cardClearIndicator;
		public static GameObject CardClearIndicator { get { return instance.cardClearIndicator; }}
		
		[SerializeField] GameObject clockCard_Flyout;
		public static GameObject ClockCard_Flyout { get { return instance.clockCard_Flyout; }}
		
		[SerializeField] GameObject countdownTime;
		/// <summary>
		/// The public names Countdown_Time, Countdown_Moves and Countdown_Infinite add an
		/// underscore that the backing fields lack, so a search by field name will not find
		/// callers.
		/// </summary>
		public static GameObject Countdown_Time { get { return instance.countdownTime;}}
		
		[SerializeField] GameObject countdownMoves;
		public static GameObject Countdown_Moves { get { return instance.countdownMoves;}}
		
		[SerializeField] GameObject countdownInfinite;
		public static GameObject Countdown_Infinite { get { return instance.countdownInfinite;}}
		
		[SerializeField] GameObject electricity;
		public static GameObject Electricity { get { return instance.electricity; }}
		
		/// <summary>
		/// Names like Explode05 are kept exactly as the assets are referenced; only the
		/// capitalisation differs between the field and the property.
		/// </summary>
		[SerializeField] GameObject explode05;
		public static GameObject Explode05 { get { return instance.explode05; }}

		[SerializeField] GameObject explosion_Ice;
		public static GameObject Explosion_Ice { get { return instance.explosion_Ice; }}

		[SerializeField] GameObject explosion_Sparkle_Powerup;
		public static GameObject Explosion_Sparkle_Powerup { get { return instance.explosion_Sparkle_Powerup; }}
		
		[SerializeField] GameObject flyoutLabel_Bonus;
		public static GameObject FlyoutLabel_Bonus { get { return instance.flyoutLabel_Bonus; }}

		[SerializeField] GameObject hothand_Clear_Particles;
		public static GameObject Hothand_Clear_Particles { get { return instance.hothand_Clear_Particles; }}
		
		[SerializeField] GameObject jester;
		public static GameObject Jester { get { return instance.jester; }}
		
		[SerializeField] GameObject lockSymbol;
		public static GameObject LockSymbol { get { return instance.lockSymbol; }}
		
		[SerializeField] GameObject meteor;
		public static GameObject Meteor { get { return instance.meteor; }}
		
		[SerializeField] GameObject nuke_Small;
		public static GameObject Nuke_Small { get { return instance.nuke_Small;}}
		
		[SerializeField] GameObject onFire;
		public static GameObject OnFire { get { return instance.onFire; }}
		
		[SerializeField] GameObject powerupActivationMeter;
		public static GameObject PowerupActivationMeter { get { return instance.powerupActivationMeter; }}
		
		[SerializeField] GameObject sliceEffect;
		public static GameObject SliceEffect { get { return instance.sliceEffect;}}
		
		[SerializeField] GameObject starExplosion_Light;
		public static GameObject StarExplosion_Light { get { return instance.starExplosion_Light; }}
		
		[SerializeField] GameObject starExplosion_LightMedium;
		public static GameObject StarExplosion_LightMedium { get { return instance.starExplosion_LightMedium; }}
		
		[SerializeField] GameObject starExplosion_Medium;
		public static GameObject StarExplosion_Medium { get { return instance.starExplosion_Medium; }}
		
		[SerializeField] GameObject starExplosion_Large;
		public static GameObject StarExplosion_Large { get { return instance.starExplosion_Large; }}
		
		[SerializeField] GameObject swipeParticle;
		public static GameObject SwipeParticle { get { return instance.swipeParticle; }}

		[SerializeField] GameObject powerupReminderLabel;
		public static GameObject PowerupReminderLabel { get { return instance.powerupReminderLabel; }}
		#endregion
	}
	
	/// <summary>
	/// Holds references to scene objects, UI panels, popups and textures, as opposed to prefabs. It
	/// uses the same publish-on-construct pattern as Prefab, with its own static instance.
	/// </summary>
	[System.Serializable]
    public class Object
	{
		/// <summary>
		/// This is independent of Prefab.instance and Material.instance. Each container becomes
		/// usable only once its own constructor has run.
		/// </summary>
		private static Object instance;
		
		public Object()
		{
			instance = this;
		}
		
		[SerializeField] GameObject boardObject;
		public static GameObject BoardObject { get { return instance.boardObject; }}

		[SerializeField] UISprite gridSprite;
		public static UISprite GridSprite { get { return instance.gridSprite; }}

		[SerializeField] UIPanel majorEffectsPanel;
		public static UIPanel MajorEffectsPanel { get { return instance.majorEffectsPanel; }}
		
		[SerializeField] UIPanel gameplayPanel;
		public static UIPanel GameplayPanel { get { return instance.gameplayPanel; }}
		
		/// <summary>
		/// The getter returns the inspector-assigned component itself, so callers act on that one
		/// shared instance rather than a copy.
		/// </summary>
		[SerializeField] FacebookLoginPrompt facebookLoginPrompt;
		public static FacebookLoginPrompt FacebookLoginPrompt { get { return instance.facebookLoginPrompt; }}
		
		[SerializeField] PurchaseChipsPopup purchaseChipsPopup;
		public static PurchaseChipsPopup PurchaseChipsPopup { get { return instance.purchaseChipsPopup; }}
		
		[SerializeField] Popup newHighScorePopup;
		public static Popup NewHighScorePopup { get { return instance.newHighScorePopup; }}
		
		/// <summary>
		/// The three profile-picture textures cover the offline, loading and empty cases. Callers
		/// choose among them; this class only stores them.
		/// </summary>
		[SerializeField] Texture profilePictureUserOffline;
        public static Texture ProfilePictureUserOffline { get { return instance.profilePictureUserOffline; }}
		
		[SerializeField] Texture profilePictureLoading;
        public static Texture ProfilePictureLoading { get { return instance.profilePictureLoading; }}

		[SerializeField] Texture profilePictureEmpty;
        public static Texture ProfilePictureEmpty { get { return instance.profilePictureEmpty; }}
	}
	
	/// <summary>
	/// Because this nested class is named Material, a bare Material inside ReferenceManager means
	/// this container. That is why its fields spell out UnityEngine.Material.
	/// </summary>
	[System.Serializable]
    public class Material
	{
		/// <summary>
		/// Like the other containers, this holds the most recently constructed Material container
		/// and is null until one exists.
		/// </summary>
		private static Material instance;

		public Material()
		{
			instance = this;
		}
		
		/// <summary>
		/// The fully qualified type is required here, since a bare Material would refer to this
		/// nested class and not to a renderable material asset.
		/// </summary>
		[SerializeField] UnityEngine.Material starColors;
		public static UnityEngine.Material StarColors { get { return instance.starColors; }}

		[SerializeField] UnityEngine.Material particles_GoldChip;
		public static UnityEngine.Material Particles_GoldChip { get { return instance.particles_GoldChip; }}

		[SerializeField] UnityEngine.Material particles_ClockParts;
		public static UnityEngine.Material Particles_ClockParts { get { return instance.particles_ClockParts; }}

		[SerializeField] UnityEngine.Material suitDestroyer;
		public static UnityEngine.Material SuitDestroyer { get { return instance.suitDestroyer; }}

		[SerializeField] UnityEngine.Material particles_DeucesWild;
		public static UnityEngine.Material Particles_DeucesWild { get { return instance.particles_DeucesWild; }}

		[SerializeField] UnityEngine.Material iceCrystals;
		public static UnityEngine.Material IceCrystals { get { return instance.iceCrystals; }}

		[SerializeField] UnityEngine.Material particles_LightningBoltSymbol;
		public static UnityEngine.Material Particles_LightningBoltSymbol { get { return instance.particles_LightningBoltSymbol; }}

		[SerializeField] UnityEngine.Material brokenChains;
		public static UnityEngine.Material BrokenChains { get { return instance.brokenChains; }}
		
		/// <summary>
		/// As with the other entries, the value is whatever asset is assigned in the inspector, or
		/// null if the slot is empty.
		/// </summary>
		[SerializeField] UnityEngine.Material keyParticles;
		public static UnityEngine.Material KeyParticles { get { return instance.keyParticles; }}
    }
	#endregion

	#region attributes
	/// <summary>
	/// Written by Awake and OnDestroy and read only by Awake's duplicate check, so it exposes
	/// nothing to callers.
	/// </summary>
	private static ReferenceManager instance;
	#endregion
}
