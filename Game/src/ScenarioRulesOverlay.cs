/*
 * Shows a rules text in an overlay that tweens into view. A static registry of live instances lets
 * DeactivateAll hide every overlay at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenarioRulesOverlay : MonoBehaviour
{
    [SerializeField]
    private UILabel description;
    [SerializeField]
    private TweenPosition tween;
    [SerializeField]
    private GameObject root;

    /// <summary>
    /// Entries are added in Awake and removed in OnDestroy, so DeactivateAll only reaches objects
    /// that have not been destroyed.
    /// </summary>
    private static List<ScenarioRulesOverlay> instances = new List<ScenarioRulesOverlay>();

    void Awake()
    {
        instances.Add(this);
    }

    void OnDestroy()
    {
        instances.Remove(this);
    }

    public void Activate(string desc)
    {
        description.text = desc;

        root.SetActive(true);
        tween.PlayForward();
    }

    public void Deactivate()
    {
        // Hiding is immediate; the tween is not played back.
        if (root.activeSelf)
        {
            root.SetActive(false);
        }
    }

    private void OnTweenOutFinished()
    {
        root.SetActive(false);
    }

    public static void DeactivateAll()
    {
        foreach (ScenarioRulesOverlay instance in instances)
        {
            instance.Deactivate();
        }
    }
}
