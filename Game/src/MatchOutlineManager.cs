using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene singleton that pools the match outlines and the special-card connectors on the board,
/// and sets their thickness and colour from the match's intensity, that is from its score.
/// </summary>
public class MatchOutlineManager : MonoBehaviour
{
    [SerializeField] private GameObject outlinePrefab;
    [SerializeField] private GameObject connectorPrefab;

    [SerializeField] private float minThickness = 4f;
    [SerializeField] private float maxThickness = 12f;
    [SerializeField] private Color lowColor = Color.white;
    [SerializeField] private Color highColor = new Color(1f, 200f / 255f, 0f);

    private static MatchOutlineManager instance;

    private Utility.GameObjectPool outlinePool;
    private Utility.GameObjectPool connectorPool;
    private List<MatchOutline> inUse = new List<MatchOutline>();

    void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("More than one MatchOutlineManager exists. This is a manager and should be a singleton.");
            return;
        }

        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Takes an outline from the pool and fits it around the match's cards. MatchedCards come
    /// sorted along their line, so the first card is the bottom or left end that Shapes builds from.
    /// </summary>
    public static GameObject CreateNewOutline(MatchBase match)
    {
        if (instance.outlinePool == null)
        {
            instance.outlinePool = new Utility.GameObjectPool(instance.outlinePrefab, 10, ReferenceManager.Object.BoardObject);
        }

        GameObject outline = instance.outlinePool.GetFree();
        int count = match.MatchedCards.Count;
        outline.transform.localPosition = GameManager.GameBoard.BoardSlotPositions[match.MatchedCards[0].Position];
        MatchOutline behaviour = outline.GetComponent<MatchOutline>();
        behaviour.points = match.IsVertical ? Shapes.GetRoundedRect(1, count) : Shapes.GetRoundedRect(count, 1);
        instance.Apply(behaviour, 0f);
        instance.inUse.Add(behaviour);
        return outline;
    }

    public static void ReleaseOutline(GameObject outline, MatchBase match)
    {
        instance.inUse.Remove(outline.GetComponent<MatchOutline>());
        instance.outlinePool.Recycle(ref outline);
    }

    /// <summary>
    /// Direction: 0 above, 1 left, 2 below, 3 right. The connector rides on the card, half a cell
    /// out on that side and turned a quarter turn per step.
    /// </summary>
    public static GameObject CreateNewOutlineConnector(Card card, int direction)
    {
        if (instance.connectorPool == null)
        {
            instance.connectorPool = new Utility.GameObjectPool(instance.connectorPrefab, 12, ReferenceManager.Object.BoardObject);
        }

        GameObject connector = instance.connectorPool.GetFree();
        Vector2 halfCell = GameManager.GameBoard.CellPixelSize / 2;
        Vector3[] offsets = { new Vector3(0, halfCell.y), new Vector3(-halfCell.x, 0), new Vector3(0, -halfCell.y), new Vector3(halfCell.x, 0) };
        connector.transform.parent = card.UnityObject.transform;
        connector.transform.localPosition = offsets[direction];
        connector.transform.localRotation = Quaternion.Euler(0, 0, 90 * direction);
        connector.transform.localScale = Vector3.one;
        MatchOutline behaviour = connector.GetComponent<MatchOutline>();
        instance.Apply(behaviour, 0f);
        instance.inUse.Add(behaviour);
        return connector;
    }

    /// <summary>
    /// Moves the connector back under the board before pooling it, so destroying its card
    /// does not destroy it too.
    /// </summary>
    public static void ReleaseConnectorOutline(GameObject connector)
    {
        instance.inUse.Remove(connector.GetComponent<MatchOutline>());
        connector.transform.parent = ReferenceManager.Object.BoardObject.transform;
        instance.connectorPool.Recycle(ref connector);
    }

    public static void ResetThicknessFromScore(MatchOutline outline, MatchBase match)
    {
        instance.Apply(outline, GetIntensity(match));
    }

    public static void ResetThicknessOfConnectorFromScore(MatchOutline connector, MatchBase match, Card card)
    {
        instance.Apply(connector, GetIntensity(match));
    }

    /// <summary>
    /// Puts every outline in use back to the lowest look before a new outline pass.
    /// </summary>
    public static void ResetOutlineColors()
    {
        for (int i = 0; i < instance.inUse.Count; i++)
        {
            instance.Apply(instance.inUse[i], 0f);
        }
    }

    /// <summary>
    /// 0 for Low up to 1 for VeryHigh; the cheat's MatchIntensity replaces the match's own when
    /// forced.
    /// </summary>
    private static float GetIntensity(MatchBase match)
    {
        int level = CheatManager.ForceMatchIntensity ? CheatManager.MatchIntensity : (int)match.Intensity;
        return Mathf.Clamp01(level / (float)CardClearIntensityTypes.VeryHigh);
    }

    private void Apply(MatchOutline outline, float intensity)
    {
        outline.thickness = Mathf.Lerp(minThickness, maxThickness, intensity);
        outline.color = Color.Lerp(lowColor, highColor, intensity);
    }
}
