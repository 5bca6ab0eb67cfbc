/*
 * SnapObject subtype that adds a normal method choice, defaulting to Raycast.
 */
using UnityEngine;

public class TerrainSnap : SnapObject
{
	public NormalType normalMethod = NormalType.Raycast;

	public enum NormalType
	{
		InterpolateFromTerrain,
		Raycast
	}
}
