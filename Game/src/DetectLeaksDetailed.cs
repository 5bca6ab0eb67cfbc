using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Used to show a summary of which objects are loaded and also shows how many of these objects there are loaded.
/// Useful for spotting leaks or general excess of certain objects that need to be pooled.
/// The FPS of the game will be lowered the more Objects there are loaded into the scene so if you use this in
/// build then you should strip it from the released build to avoid a major FPS drop in your released game
/// </summary>
public class DetectLeaksDetailed : MonoBehaviour
{
    void OnGUI()
    {
        // OnGUI can run more than once per frame, and each call rescans every loaded Object, so
        // the cost grows with the object count.
        Object[] sceneObjects = Object.FindObjectsOfType(typeof(Object));

        // Create a dictionary for counting each type of Object that exists in the scene
        Dictionary<string, int> objectCounter = new Dictionary<string, int>();
        foreach (Object sceneObject in sceneObjects)
        {
            // The key is the full type name, so two types with the same name in different
            // namespaces are counted apart.
            string s = sceneObject.GetType().ToString();
            if (objectCounter.ContainsKey(s))
            {
                objectCounter[s]++;
            }
            else
            {
                objectCounter[s] = 1;
            }
        }

        // Sort the list from highest count to lowest
        List<KeyValuePair<string, int>> objectCounterList = new List<KeyValuePair<string, int>>(objectCounter);
        objectCounterList.Sort(
            delegate(KeyValuePair<string, int> firstPair,
                    KeyValuePair<string, int> nextPair)
            {
                // Comparing the second pair to the first gives descending order, so the most
                // numerous types come first.
                return nextPair.Value.CompareTo(firstPair.Value);
            }
        );

        // Draw a label for all the types of Object and how many there are of this type
        foreach (KeyValuePair<string, int> kv in objectCounterList)
        {
            GUILayout.Label(kv.Key + ": " + kv.Value);
        }

    }

    
}
