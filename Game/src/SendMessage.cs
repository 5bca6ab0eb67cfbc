/*
 * On click, sends the configured message name to the recipient object.
 */
using UnityEngine;

public class SendMessage : MonoBehaviour
{
	public GameObject messageRecipient;
	public string message;

	void OnClick()
	{
		messageRecipient.SendMessage(message);
	}
}
