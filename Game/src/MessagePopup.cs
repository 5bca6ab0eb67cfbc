/*
 * Queued modal message box. Static Activate only appends a request. Update shows the front entry
 * whenever no popup is showing or hiding, and that entry stays queued until HideComplete removes
 * it, so requests appear one at a time in order. The options bitmask selects OK and/or Cancel.
 * With neither button, a timer hides the popup and reports None. Each button hides the popup, then
 * passes its response to the stored callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MessagePopup : ScalingPopup
{
    //
    // Variables
    //
    public const uint OPTION_NONE = 0x00;
    public const uint OPTION_OK_BUTTON = 0x01;
    public const uint OPTION_CANCEL_BUTTON = 0x02;

    /// <summary>
    /// The option bits as flags; Confirm is another name for Ok. Cast to uint for Activate.
    /// </summary>
    [Flags]
    public enum Buttons : uint
    {
        Ok = OPTION_OK_BUTTON,
        Confirm = OPTION_OK_BUTTON,
        Cancel = OPTION_CANCEL_BUTTON
    }

    public enum Responses
    {
        None,
        Ok,
        Cancel
    }

    /// <summary>
    /// One pending request, holding Activate's arguments until the popup is free.
    /// </summary>
    private class QueueData
    {
        public string title;
        public string description;
        public string okButtonText;
        public string cancelButtonText;
        public uint options;
        public System.Action<Responses> doneCB;

        public QueueData(string title, string description, uint options, System.Action<Responses> doneCB,
            string okButtonText, string cancelButtonText)
        {
            this.title = title;
            this.description = description;
            this.okButtonText = okButtonText;
            this.cancelButtonText = cancelButtonText;
            this.options = options;
            this.doneCB = doneCB;
        }
    }

    public UILabel titleLabel;
    public UILabel descriptionLabel;

    public GameObject okButton;
    public UILabel okButtonLabel;

    public GameObject cancelButton;
    public UILabel cancelButtonLabel;

    public UIGrid buttonGrid;

    public float waitTimeInSeconds = 3f;

    /// <summary>
    /// The single scene instance read by the static members; Awake logs a duplicate, then
    /// overwrites it.
    /// </summary>
    private static MessagePopup instance;

    private static List<QueueData> queue = new List<QueueData>();
    
    private uint options;

    private Action<Responses> doneCallback;

    //
    // Methods
    //
    public static Vector3 ButtonPositions(int buttonNum)
    {
        // 1 gives the OK button's position; any other number gives Cancel's.
        if (buttonNum == 1)
        {
            return instance.okButton.transform.position;
        }
        else
        {
            return instance.cancelButton.transform.position;
        }
    }
    
    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("MessagePopup::Awake - Duplicate instance of this object in the heirarchy. Only use 1.", this);
        }

        instance = this;

        // The static instance and queue outlive each showing, so destroying on hide would leave
        // instance pointing at a destroyed object.
        if (destroyOnHide)
        {
            destroyOnHide = false;
            Debug.LogError("MessagePopup should not be destroyed. Disableding 'destroyOnHide'.");
        }
    }

    private void Update()
    {
        // IsPopupActive and IsHiding stop the front entry from being shown again while it is
        // displayed or leaving.
        if (!IsPopupActive && !IsHiding && queue.Count > 0)
        {
            ActivateInternal(queue[0]);
        }
    }

    public void DebugtivateWithButtons()
    {
        Debugtivate(true);
    }

    public void DebugtivateWithoutButtons()
    {
        Debugtivate(false);
    }

    private void Debugtivate(bool useButtons)
    {
        // The button case sets only the Cancel bit, so this test shows Cancel alone.
        uint options;
        if (useButtons)
        {
            options = OPTION_CANCEL_BUTTON;
        }
        else
        {
            options = OPTION_NONE;
        }

        Activate("Debug", "Testing things", options, (response) =>
        {

        }, "Ok", "Cancel");
    }

    public static void Activate(string title, string description, uint options = OPTION_NONE,
	                            Action<Responses> doneCB = null, string okButtonText = "", string cancelButtonText = "")
    {
        // Null or empty button texts fall back to localized defaults.
        if (String.IsNullOrEmpty(okButtonText))
            okButtonText = Localization.Get("1021");
        if (String.IsNullOrEmpty(cancelButtonText))
            cancelButtonText = Localization.Get("346");
        queue.Add(new QueueData(title, description, options, doneCB, okButtonText, cancelButtonText));
    }

    private void ActivateInternal(QueueData data)
    {
        titleLabel.text = data.title;
        // An empty title hides its label; null is not equal to string.Empty, so a null title
        // leaves the label enabled.
        titleLabel.enabled = (data.title != string.Empty);
        descriptionLabel.text = data.description;
        descriptionLabel.enabled = (data.description != string.Empty);

        doneCallback = data.doneCB;

        this.options = data.options;

        // E.g. options 3 shows both buttons, 1 shows only OK, and 0 shows neither.
        bool okActive = (options & OPTION_OK_BUTTON) != 0;
        bool cancelActive = (options & OPTION_CANCEL_BUTTON) != 0;

        okButton.SetActive(okActive);
        cancelButton.SetActive(cancelActive);

        okButtonLabel.text = data.okButtonText;
        cancelButtonLabel.text = data.cancelButtonText;

        // With no button to press, this timer is the only thing that closes the popup.
        if (!okActive && !cancelActive)
        {
            StartCoroutine(TimerCoroutine());
        }

        Show();

        // Run after the buttons are toggled, so the grid lays out the current set.
        buttonGrid.Reposition();
    }

    private IEnumerator TimerCoroutine()
    {
        yield return new WaitForSeconds(waitTimeInSeconds);
        Hide();
        if (doneCallback != null)
        {
            doneCallback(Responses.None);
        }
    }

    protected override void HideComplete()
    {
        base.HideComplete();
        // Removing the entry here, rather than when it was shown, is what lets Update move on to
        // the next request.
        if (queue.Count > 0)
        {
            queue.RemoveAt(0);
        }
        // Cleared so the finished request's callback is not carried over to the next one.
        doneCallback = null;
    }

    public void OkButtonCallback()
    {
        Hide();

        if (doneCallback != null)
        {
            doneCallback(Responses.Ok);
        }
    }

    public void CancelButtonCallback()
    {
        Hide();

        if (doneCallback != null)
        {
            doneCallback(Responses.Cancel);
        }
    }
}
