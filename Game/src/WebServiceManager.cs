using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BradaNo.SwapDrop.Web.Contracts;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Sends commands to the game server: the command as JSON, POSTed to the server URL plus the command's type name. The
/// answer is the response DTO as JSON, or an ErrorDto with a failure status.
/// </summary>
public static class WebServiceManager
{
	/// <summary>There is one server, named by SWAPDROP_SERVER_URL; no dev/production switch.</summary>
	public static readonly bool useDevService = false;

	private static readonly Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };

	private static string ServerUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("SWAPDROP_SERVER_URL");
			return string.IsNullOrEmpty(url) ? "http://localhost:5080/" : url.TrimEnd('/') + "/";
		}
	}

	/// <summary>
	/// onSuccess gets the parsed response, or null when TResp is DtoBase itself. onFailure (may be null) gets the error
	/// text once every try failed; a try is abandoned after timeoutSeconds without an answer.
	/// </summary>
	public static void ExecuteCommand<TResp>(DtoBase command, Action<TResp> onSuccess, Action<string> onFailure, bool showErrorMessageIfFail = false, int timeoutSeconds = 5, int retries = 1) where TResp : DtoBase
	{
		CoroutineRunner.RunCoroutine(Send(command, onSuccess, onFailure, showErrorMessageIfFail, timeoutSeconds, retries));
	}

	/// <summary>Fire and forget: as ExecuteCommand with no failure callback.</summary>
	public static void ExecuteUncheckedCommand<TResp>(DtoBase command, Action<TResp> onSuccess = null, bool showErrorMessageIfFail = false, int timeoutSeconds = 5, int retries = 1) where TResp : DtoBase
	{
		ExecuteCommand(command, onSuccess, null, showErrorMessageIfFail, timeoutSeconds, retries);
	}

	private static IEnumerator Send<TResp>(DtoBase command, Action<TResp> onSuccess, Action<string> onFailure, bool showErrorMessageIfFail, int timeoutSeconds, int retries) where TResp : DtoBase
	{
		if (CheatManager.NetworkDelayToggle)
		{
			yield return new WaitForSeconds(CheatManager.NetworkDelay);
		}

		string error = "Failure forced through CheatManager";
		if (!CheatManager.ForceWebCallsToFail)
		{
			byte[] postData = Encoding.UTF8.GetBytes(JsonWriter.Serialize(command));
			for (int attempt = 0; attempt <= retries; ++attempt)
			{
				WWW www = new WWW(ServerUrl + command.GetType().Name, postData, headers);
				float giveUpTime = Time.realtimeSinceStartup + timeoutSeconds;
				while (!www.isDone && Time.realtimeSinceStartup < giveUpTime)
				{
					yield return null;
				}

				if (!www.isDone)
				{
					www.Dispose();
					error = "Timed out after " + timeoutSeconds + " seconds";
					continue;
				}

				if (string.IsNullOrEmpty(www.error))
				{
					if (onSuccess != null)
					{
						onSuccess(typeof(TResp) == typeof(DtoBase) ? null : JsonReader.Deserialize<TResp>(www.text));
					}
					yield break;
				}

				// A server that answered with an ErrorDto has refused the command, so it is not sent again.
				ErrorDto refusal = www.text.StartsWith("{") ? JsonReader.Deserialize<ErrorDto>(www.text) : null;
				error = (refusal != null && !string.IsNullOrEmpty(refusal.ErrorMessage)) ? refusal.ErrorMessage : www.error;
				if (refusal != null)
				{
					break;
				}
			}
		}

		Debug.LogWarning("WebServiceManager - " + command.GetType().Name + " failed: " + error);
		if (showErrorMessageIfFail)
		{
			MessagePopup.Activate(Localization.Get("288"), error);
		}
		if (onFailure != null)
		{
			onFailure(error);
		}
	}
}
