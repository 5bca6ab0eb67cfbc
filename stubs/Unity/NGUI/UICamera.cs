// Stand-in for NGUI's UICamera: the current touch and the simulated press, click and drag.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}
