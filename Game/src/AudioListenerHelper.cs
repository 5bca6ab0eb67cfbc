/*
 * Keeps the AudioListener enabled only while the user's audio setting is on. It syncs once on
 * enable, then again on each change event until the component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class AudioListenerHelper : MonoBehaviour
{
    private AudioListener audioListener;

    private void Awake()
    {
        audioListener = GetComponent<AudioListener>();
    }
    
    private void OnEnable()
    {
        AudioEnabledChangedHandler();
        UserData.AudioEnabledChanged += AudioEnabledChangedHandler;
    }
    
    private void OnDisable()
    {
        UserData.AudioEnabledChanged -= AudioEnabledChangedHandler;
    }
    
    private void AudioEnabledChangedHandler()
    {
        audioListener.enabled = UserData.IsAudioEnabled;
    }
}
