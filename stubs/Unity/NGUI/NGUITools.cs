// Stand-in for NGUI's helpers (NGUITools, NGUIText, NGUIMath).
using UnityEngine;

public static class NGUITools
{
}

public static class NGUIText
{
}

public static class NGUIMath
{
}
