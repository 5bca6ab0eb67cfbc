using Prime31;
using UnityEngine;

/// <summary>
/// Scales the UI root to the screen, keeping the inner rect fully visible on small screens.
/// </summary>
[ExecuteInEditMode]
public class GameScaler : MonoBehaviour
{
    public static event System.Action<float> PixelScaleChanged;

    static GameScaler instance;

    int currentWidth;
    int currentHeight;

    public int outerRectWidth = 768;     // this is the width at which we will no longer scale up
    public int outerRectHeight = 1136;

    public int innerRectWidth = 640;   // this is the width within which we want all visual elements to scale
    public int innerRectHeight = 960;

    public static bool IsInit()
    {
        return instance != null;
    }

    public static int InnerRectWidth
    {
        get { return instance.innerRectWidth; }
    }

    public static int InnerRectHeight
    {
        get { return instance.innerRectHeight; }
    }

    public static int OuterRectWidth
    {
        get { return instance.outerRectWidth; }
    }

    public static int OuterRectHeight
    {
        get { return instance.outerRectHeight; }
    }

    public static Vector3 FinalScale
    {
        get { return instance.gameObject.transform.localScale; }
    }

    /// <summary>
    /// The newest instance replaces any earlier one after the error is logged.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            UnityEngine.Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
        }

        instance = this;
        SetScale();
    }

    /// <summary>
    /// Polled every frame, so rotation or a window resize rescales the UI.
    /// </summary>
    void Update()
    {
        if (currentWidth != Screen.width || currentHeight != Screen.height)
        {
            SetScale();
        }
    }

    void OnDestroy()
    {
        instance = null;
    }

    void SetScale()
    {
        // A zero size would make the scale below divide by zero.
        if (Screen.width == 0 || Screen.height == 0)
        {
            return;
        }

        currentWidth = Screen.width;
        currentHeight = Screen.height;

        ////////////////////////////////////////////////////////////////////////////////
        // calculate horizontal scale
        ////////////////////////////////////////////////////////////////////////////////
        float horizontalScale = 0;

        // anything less than the inner rect will scale to show the inner rect fully
        if (currentWidth < innerRectWidth)
        {
            horizontalScale = (float) currentWidth / (float) innerRectWidth;
        }
        else if (currentWidth <= outerRectWidth)
        {
            horizontalScale = 1;
        }
        else     // greater than the outer rect will backfill with the background
        {
            // Example: width 1280 gives 1280/640 = 2.
            horizontalScale = (float) currentWidth / (float) innerRectWidth;
        }

        float verticalScale = 0;

        // anything less than the inner rect will scale to show the inner rect fully
        if (currentHeight < innerRectHeight)
        {
            verticalScale = (float) currentHeight / (float) innerRectHeight;
        }
        else if (currentHeight <= outerRectHeight)
        {
            verticalScale = 1;
        }
        else     // greater than the outer rect will backfill with the background
        {
            verticalScale = (float) currentHeight / (float) innerRectHeight;
        }

        // The smaller factor keeps both dimensions of the inner rect on screen.
        float pixelScale = Mathf.Min(horizontalScale, verticalScale);

        ////////////////////////////////////////////////////////////////////////////////
        // Apply Final Scale
        ////////////////////////////////////////////////////////////////////////////////
        transform.localScale = Vector3.one * 2.0f / (float) currentHeight * pixelScale;

        // Subscribers get the new factor after every rescale.
        if (PixelScaleChanged != null)
        {
            PixelScaleChanged(pixelScale);
        }
    }
}
