/*
 * Unpauses the game through TimeManager when this object receives an OnClick message.
 */
using UnityEngine;

public class UnpauseGame : MonoBehaviour
{
    private void OnClick()
    {
        GameManager.TimeManager.PauseGame(false);
    }
}
