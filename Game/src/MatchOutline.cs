using UnityEngine;

/// <summary>
/// The outline drawn around a match, or a connector between a special card and a matched
/// neighbour. MatchOutlineManager places it and sets its look from the match's score.
/// </summary>
public class MatchOutline : MonoBehaviour
{
    /// <summary>Closed loop around the matched cards, local to this object; unset on connectors.</summary>
    public Vector3[] points;
    public float thickness;
    public Color color;
}
