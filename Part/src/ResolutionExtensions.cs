using UnityEngine;

using Debug = UnityEngine.Debug;
using Res = UnityEngine.Resolution;

/// <summary>
/// Extension methods for <see cref="UnityEngine.Resolution"/> which offers resolution equivalence checking, .ToString(), and other convenience operations.
/// <para>Includes alternative resolution targeting for surrounding-feaure compatibility.</para>
/// </summary>
public static class ResolutionExtensions
{
	/// <summary>
	/// Checks to see if <paramref name="resolutionA"/> has equivalent resolution stats to <paramref name="resolutionB"/> (that being width, height and refresh rate) rather than being frame-for frame compatible.
	/// </summary>
	public static bool IsEquivalent(this Res resolutionA, Res resolutionB)
	{
		// Compares size and refresh rate only.
		return resolutionA.height == resolutionB.height &&
				resolutionA.width == resolutionB.width &&
				resolutionA.refreshRate == resolutionB.refreshRate;
	}

	/// <summary>
	/// Returns a <see cref="string"/> representing <paramref name="resolution"/> suitable for UI display. Follows format of <c>"Width"x"Height" "Refresh Rate"Hz</c>.
	/// </summary>
	public static string ToStringDescription(this Res resolution)
	{
		return $"{ resolution.width }x{ resolution.height } { resolution.refreshRate}Hz";
	}

	/// <summary>
	/// Finds the resolution with the highest refresh rate closest to the target resolution. Mostly used to ensure key resolutions are being fit to a device.
	/// </summary>
	public static Res FindBestSupportedResolution(Res targetResolution)
	{
		var resolutions = Screen.resolutions;
		// Returns a zeroed Resolution when the platform reports no modes.
		if (resolutions.Length == 0)
		{
			return default(Res);
		}

		int bestCandidateFrameRate = 0;
		int bestCandidateIndex = -1;

		// The fallback starts at the last reported mode and is replaced only by a wider one that
		// is still narrower than it.
		int closestLower = resolutions.Length - 1;

		for (int i = 0; i < resolutions.Length; i++)
		{
			var resolution = resolutions[i];
			if (resolution.height == targetResolution.height &&
				resolution.width == targetResolution.width &&
				resolution.refreshRate > bestCandidateFrameRate)
			{
				bestCandidateFrameRate = resolutions[i].refreshRate;
				bestCandidateIndex = i;
			}

			// Despite its name, this tracks the narrowest mode wider than the target: for a target
			// of 1000 with modes 1280, 1600 and 1920, 1280 wins.
			float closestLowerDifference = resolutions[closestLower].width - targetResolution.width;
			float candidateClosestLowerDifference = resolution.width - targetResolution.width;
			// Modes narrower than or equal in width to the target never become the fallback.
			if (candidateClosestLowerDifference > 0.0f && candidateClosestLowerDifference < closestLowerDifference)
			{
				closestLower = i;
			}
		}

		if (bestCandidateIndex > -1)
		{
			Res desired = resolutions[bestCandidateIndex];
			return desired;
		}
		else
		{
			// Searches again with the fallback's size so the highest refresh rate at that size is
			// chosen.
			return FindBestSupportedResolution(resolutions[closestLower]);
		}
	}
}
