/*
 * Shows a build label made from the bundle version, the Android version code, the server version,
 * and whether the dev or production web service is in use. The text is rebuilt when either version
 * property is set, on Start, and once when user game data first arrives, after which that
 * subscription is dropped.
 */
using UnityEngine;

/// <summary>
/// BuildInformation.cs
/// Purpose:
///     BuildInformation displays a build number on the screen. For QA and other purposes.
/// </summary>
public class BuildInformation : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; a second instance logs an error and replaces the
    /// first.
    /// </summary>
    public static BuildInformation instance { get; private set; }
    
    /// <summary>
    /// baseText has a single placeholder, so string.Format ignores the server version passed with
    /// it in UpdateDisplay.
    /// </summary>
    const string baseText = "Build {0}";
    const string androidText = " (Android {0})";
    const string serverText = "\nServer {0} - {1}";

    [SerializeField]
    UILabel label;
    
    [SerializeField]
    [HideInInspector]
    private string bundleVersion;

    [SerializeField]
    [HideInInspector]
    private string androidBundleVersionCode;
    
    [SerializeField]
    private bool useTimeStampAsVersion = true;

    [SerializeField]
    private bool showLabelInBuilds = true;
    
    public bool UseTimeStampAsVersion { get { return useTimeStampAsVersion; } }
    public string BundleVersion 
    {
        get { return bundleVersion; }
        set 
        {
            bundleVersion = value;
            UpdateDisplay();
        }
    }
    public string AndroidBundleVersionCode
    {
        get { return androidBundleVersionCode; }
        set 
        {
            androidBundleVersionCode = value;
            UpdateDisplay();
        }
    }
    
    #region MonoBehaviour methods

    void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Multiple instances of the " + GetType() + " created. There can be only one.");
        }

        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The label is hidden when showLabelInBuilds is off, but its text is still kept up to
        // date.
        label.enabled = showLabelInBuilds;
        UpdateDisplay();

        UserData.GameDataReceived += GameDataReceived;
    }

    private void OnDestroy ()
    {
        instance = null;
    }

    #endregion

    #region Private methods
    
    /// <summary>
    /// Updates the BuildNumber text information on screen.
    /// </summary>
    private void UpdateDisplay()
    {
        // Example: bundle "1.2", code "34" and server version "5" with the dev service give "Build
        // 1.2 (Android 34)", then a new line reading "Server 5 - Dev".
        var display = string.Format(baseText, bundleVersion, UserData.ServerVersion);
        display += string.Format(androidText, androidBundleVersionCode);
        string server = (WebServiceManager.useDevService ? "Dev" : "Production");
        display += string.Format(serverText, UserData.ServerVersion, server);
        label.text = display;
    }

    void GameDataReceived()
    {
        // Unsubscribing first means only the first data arrival refreshes the label.
        UserData.GameDataReceived -= GameDataReceived;

        UpdateDisplay();
    }

    #endregion
}
