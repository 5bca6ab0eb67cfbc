/*
 * Snapshots the exception text together with the platform, build version, user id, current table
 * and ad settings at the moment of construction. The build info and user id reads are wrapped in
 * try/catch, so construction still finishes and stores a fixed message in place of either value.
 */
using System;
using UnityEngine;

public class CrashReport
{
	public RuntimePlatform platform;

	public string bundleVersion;

	public string userID;

	public int currentTableId;

	public bool enableBannerAds;

	public bool enableInterstitialAds;

	public string exception;

	public string title = "Basic Crash Report";

	public DateTime date = DateTime.UtcNow;

	public CrashReport(string exceptionText)
	{
		this.exception = exceptionText;
		this.date = DateTime.UtcNow;
		this.platform = Application.platform;
		this.enableBannerAds = UserData.EnableBannerAds;
		this.enableInterstitialAds = UserData.EnableInterstitialAds;
		try
		{
			this.bundleVersion = BuildInformation.instance.BundleVersion;
			// Produces the bundle version followed by the Android bundle version code in
			// parentheses.
			this.bundleVersion = this.bundleVersion + " (" + BuildInformation.instance.AndroidBundleVersionCode + ")";
		}
		catch
		{
			this.bundleVersion = "Obtaining BuildInfo threw an exception";
		}
		try
		{
			this.userID = UserData.UserID.ToString();
		}
		catch
		{
			this.userID = "Obtaining the UserID threw an exception";
		}
		this.currentTableId = GameManager.CurrentTableID;
	}
}
