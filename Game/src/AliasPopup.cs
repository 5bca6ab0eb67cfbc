/*
 * Collects a player alias, sends it to the web service as a create-alias command and, when the
 * server accepts it, stores and saves the returned alias before closing. Text from the input
 * helper's submit event and from the submit button both go through the same request path. A
 * rejection keeps the popup open with the server's reason, while a request failure only clears the
 * loading screen.
 */
using System;
using BradaNo.SwapDrop.Web.Contracts;
using UnityEngine;

public class AliasPopup : ScalingPopup
{
    /// <summary>
    /// Raised only from the accepted branch of CreateAliasSuccess, and always with true; cancelling
    /// or a rejection does not raise it.
    /// </summary>
    public event Action<bool> PromptComplete; // Returns whether name was accepted

    [SerializeField]
    private UILabel rejectionLabel;

    [SerializeField]
    private UIInput inputBox;

    [SerializeField]
    private InputHelper inputHelper;

    private void Awake()
    {
        inputHelper.InputSubmitted += AliasEntered;
    }

    protected override void ShowComplete()
    {
        base.ShowComplete();
        inputBox.isSelected = true;
    }

    public override void Hide()
    {
        rejectionLabel.enabled = false;
        base.Hide();
    }

    public void SetRejectionReason(string rejectReason)
    {
        rejectionLabel.text = rejectReason;
        rejectionLabel.enabled = true;
    }

    private void AliasEntered(string desiredAlias)
    {
        CreateAlias(desiredAlias);
    }

    public void SubmitAliasButtonClicked()
    {
        AliasEntered(inputBox.value);
    }

    public void ChooseForMeButtonClicked()
    {
        string desiredAlias = GenerateRandomAlias();
        // Fills the box without submitting, so the player still has to confirm the generated
        // alias.
        inputBox.value = desiredAlias;
    }

    public void CancelButtonClicked()
    {
        Hide();
    }

    private void CreateAlias(string desiredAlias)
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, true);
        // Clears any earlier rejection so an old reason is not left on screen while the new
        // request is pending.
        rejectionLabel.enabled = false;

        CreateAliasCommand request = new CreateAliasCommand
        {
            ID = UserData.UserID,
            Alias = desiredAlias
        };

        WebServiceManager.ExecuteCommand<CreateAliasResponse>(request, CreateAliasSuccess, CreateAliasFailure);
    }

    private void CreateAliasSuccess(CreateAliasResponse response)
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);

        if (response.WasAccepted)
        {
            // Stores the alias as returned by the server rather than the text that was typed.
            UserData.Alias = response.Alias;
            UserData.SaveUserData(true);
            Hide();
            if (PromptComplete != null) PromptComplete(true);
        }
        else
        {
            string rejectMessage = string.Format(Localization.Get("316"), response.Alias, response.RejectReason);
            SetRejectionReason(rejectMessage);
        }
    }

    private void CreateAliasFailure(string errMsg)
    {
        UIManager.ToggleUIElement(UIElement.SuperLoadingScreen, false);
    }

    private string GenerateRandomAlias()
    {
        return string.Format(Localization.Get("320"), Utility.GetRandomStringFromUserId(UserData.UserID));
    }
}
