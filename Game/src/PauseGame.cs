/*
 * On click, pauses the game through GameManager's time manager.
 */
using UnityEngine;

public class PauseGame : MonoBehaviour
{
	void OnClick()
	{
		GameManager.TimeManager.PauseGame(true);
	}
}
