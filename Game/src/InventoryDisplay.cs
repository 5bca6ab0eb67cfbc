/*
 * Mirrors the powerup inventory into fixed card slots, syncing when enabled and on each
 * InventoryChanged event.
 */
using UnityEngine;

public class InventoryDisplay : MonoBehaviour
{
    //
    // Variables
    //
    [SerializeField] private PowerupSelectionInventoryPowerup[] powerupCards;

    //
    // Methods
    //
    private void OnEnable()
    {
        InventoryChangedHandler(PowerupManager.PowerupInventory);
        PowerupManager.InventoryChanged += InventoryChangedHandler;
    }

    private void OnDisable()
    {
        PowerupManager.InventoryChanged -= InventoryChangedHandler;
    }

    private void InventoryChangedHandler(PowerupType[] powerups)
    {
        // Slot i shows inventory entry i. With one powerup, slot 0 is set and slots 1 and 2 are
        // cleared, so powerupCards needs at least three entries.
        for (int i = 0; i < powerups.Length; ++i)
        {
            powerupCards[i].SetType(powerups[i]);
            powerupCards[i].positionInInventory = i;
        }

        // fill in the rest with empty cards
        for (int i = powerups.Length; i < 3; ++i)
        {
            powerupCards[i].Clear();
        }
    }
}
