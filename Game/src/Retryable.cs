using UnityEngine;

public static class Retryable
{
	/// <summary>
	/// Utility functions to handle popup retries whenever there's a network failure
	/// and we want to give the user the option to retry yes/no
	/// </summary>
	public delegate bool RetryableConditionDelegate(ref string retryText);

	/// <summary>
	/// The command gets onSuccess and a failure callback. Failure prompts for a retry, unless a
	/// condition refuses it.
	/// </summary>
	public static void Execute(System.Action<System.Action, System.Action> command,
								string retryText = null,
								string retryTitle = null,
								string retryButtonText = null,
								string cancelButtonText = null,
								RetryableConditionDelegate retryableCondition = null,
								System.Action onSuccess = null,
		                        System.Action onFailure = null)
	{
		retryTitle = retryTitle ?? Localization.Get("288");
		retryText = retryText ?? Localization.Get("377");
		retryButtonText = retryButtonText ?? Localization.Get("348");
		cancelButtonText = cancelButtonText ?? Localization.Get("346");

		System.Action retryPrompt = null;
		System.Action<MessagePopup.Responses> retryPromptCB = null;
		System.Action retryableCommand = null;
		System.Action retryConditionCheck = null;

		// All four delegates are declared before any is assigned so the lambdas can call each
		// other. Each is set before the first retryableCommand call.
		retryableCommand = () => {
			command(onSuccess, retryConditionCheck);
		};

		retryConditionCheck = () => {
			// With no condition, every failure prompts. The condition may rewrite retryText by
			// ref, and the new text stays for later prompts.
			if (retryableCondition == null || retryableCondition(ref retryText))
			{
				retryPrompt();
			}
			//Otherwise, fail, retrying isn't an option currently
			else if (onFailure != null)
			{
				onFailure();
			}
		};
		
		retryPrompt = () => {
			const MessagePopup.Buttons BUTTONS_OKCANCEL = MessagePopup.Buttons.Ok | MessagePopup.Buttons.Cancel;
			MessagePopup.Activate(
				retryTitle,
				retryText,
				(uint)BUTTONS_OKCANCEL,
				retryPromptCB,
				retryButtonText,
				cancelButtonText);
		};

		retryPromptCB = (response) => {
			// There is no retry limit; every Ok runs the command again.
			if (response == MessagePopup.Responses.Ok)
			{
				//Retry...
				retryableCommand();
			}
			else if (onFailure != null)
			{
				onFailure();
			}
		};

		//Get the service going
		retryableCommand();
	}

	public enum FailureReason
	{
		UserCancelled,
		Other
	}
}
