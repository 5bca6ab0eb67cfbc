// Stand-in for NGUI's Localization: the text for a key from a key file in the resources folder, else the key.
using UnityEngine;

public static class Localization
{
}
