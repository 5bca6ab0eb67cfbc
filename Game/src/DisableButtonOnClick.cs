/*
 * Disables the attached UIButton when clicked; it stays disabled until isEnabled is set back.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class DisableButtonOnClick : MonoBehaviour
{
	void OnClick()
	{
		GetComponent<UIButton>().isEnabled = false;
	}
}
