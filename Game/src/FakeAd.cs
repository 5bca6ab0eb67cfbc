/*
 * Sizes, places and toggles a placeholder banner. Start picks one of two banner sizes and pins the
 * banner to the bottom of the screen. Static ShowAd and HideAd switch its root through the stored
 * instance, so Awake must have run before they are called.
 */
using UnityEngine;

public class FakeAd : MonoBehaviour
{
	public GameObject root;
	public UISprite background;
	
	static FakeAd instance = null;

	void Awake()
	{
        if (instance != null)
		{
            Debug.LogError("FakeAd::Awake - Should only be 1 instance of this class in the hierarchy.");
        }

		instance = this;
	}

	// Use this for initialization
	void Start ()
	{
        int width = Mathf.Clamp(Screen.width, (int)GameManager.BANNER_MIN.x, (int)GameManager.BANNER_MAX.x);

        int height = (int)GameManager.BANNER_MAX.y;
        // Any clamped width below the maximum falls back to the full minimum size, so only two
        // banner sizes occur.
        if (width < (int)GameManager.BANNER_MAX.x)
        {
            width = (int)GameManager.BANNER_MIN.x;
            height = (int)GameManager.BANNER_MIN.y;
        }

		instance.background.width = width;
		instance.background.height = height;
		
        Vector3 bottomOfScreen = new Vector3(0, -Camera.main.orthographicSize, 0);
        // The direction is mapped without translation, then raised by half the banner height so
        // its lower edge, rather than its centre, meets the bottom line.
        bottomOfScreen = instance.gameObject.transform.worldToLocalMatrix.MultiplyVector(bottomOfScreen) + new Vector3(0, height / 2f, 0);
		instance.gameObject.transform.localPosition = bottomOfScreen;
	}
	
	public static void ShowAd()
	{
		instance.root.SetActive(true);
	}
	
	public static void HideAd()
	{
		instance.root.SetActive(false);
	}
}
