// Stand-in for NGUI's controls (UIButton, UIButtonScale, UIPlaySound, UIKeyBinding, UIProgressBar, UISlider, UIToggle, UIInput): values and change events.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A clickable widget; disabling it also turns off its collider so no touch reaches it.
/// </summary>
public class UIButton : MonoBehaviour
{
	bool mIsEnabled = true;
	string mNormalSprite;

	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set
		{
			mIsEnabled = value;
			foreach (Collider c in GetComponents<Collider>()) c.enabled = value;
		}
	}

	/// <summary>
	/// The sprite shown when the button is idle; setting it shows it on the button's sprite.
	/// </summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			foreach (UISprite sprite in GetComponents<UISprite>()) sprite.spriteName = value;
		}
	}
}

/// <summary>
/// Scales the button on hover and press; nothing is drawn here, so it only marks the button.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}

/// <summary>
/// The sound a click would play; no sound is played here.
/// </summary>
public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;
}

/// <summary>
/// Clicks its object when its key goes down.
/// </summary>
public class UIKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode == KeyCode.None || !Input.GetKeyDown(keyCode)) return;
		SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A value from 0 to 1; a change runs onChange with current set to this bar.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}
}

public class UISlider : UIProgressBar
{
}

/// <summary>
/// A checkbox: a click flips its value. Until it starts, the value set is also the one it starts
/// with, as Start applies startsActive.
/// </summary>
public class UIToggle : MonoBehaviour
{
	public bool startsActive;
	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; mIsActive = value; }
	}

	void Start()
	{
		mStarted = true;
		mIsActive = startsActive;
	}

	void OnClick() { if (enabled) value = !value; }
}

/// <summary>
/// A text field; a new value runs onChange. There is no keyboard here to press Enter, so nothing
/// runs onSubmit.
/// </summary>
public class UIInput : MonoBehaviour
{
	public bool isSelected;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (mValue == (value ?? "")) return;
			mValue = value ?? "";
			EventDelegate.Execute(onChange);
		}
	}
}
