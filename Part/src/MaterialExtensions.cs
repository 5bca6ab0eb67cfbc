/*
 * Sets a material's colour alpha and keeps its other channels.
 */
using UnityEngine;

public static class MaterialExtensions
{
	public static void SetAlpha(this Material material, float alpha)
	{
		Color color = material.color;
		color.a = alpha;
		// Color is a struct copy, so it must be assigned back.
		material.color = color;
	}
}
