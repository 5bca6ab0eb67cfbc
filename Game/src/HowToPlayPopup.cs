using System;
using UnityEngine;

/// <summary>
/// Paged help popup; one HowToPlayPage shows at a time, and the Activate callback runs once the
/// popup has hidden.
/// </summary>
public class HowToPlayPopup : ScalingPopup
{
	public HowToPlayPage[] pages;

	private static HowToPlayPopup instance;

	private Action onClosed;

	private int currentPage;

	private void Awake()
	{
		if (instance != null)
		{
			Debug.LogError("HowToPlayPopup::Awake - More than 1 instance of this in the hierarchy, should only be 1.");
		}
		instance = this;
	}

	public static void Activate(Action onClosed = null)
	{
		instance.onClosed = onClosed;
		instance.Show();
		instance.ShowPage(0);
	}

	public void NextPageButtonClicked()
	{
		ShowPage(currentPage + 1);
	}

	public void PreviousPageButtonClicked()
	{
		ShowPage(currentPage - 1);
	}

	public void CloseButtonClicked()
	{
		Hide();
	}

	/// <summary>
	/// Pages are picked by their pageNumber, so their order in the array does not matter.
	/// </summary>
	private void ShowPage(int pageNumber)
	{
		currentPage = Mathf.Clamp(pageNumber, 0, pages.Length - 1);
		foreach (HowToPlayPage page in pages)
		{
			if (page.pageNumber == currentPage)
			{
				page.PageActivated(pages.Length);
			}
			else
			{
				page.PageDeactivated();
			}
		}
	}

	protected override void HideComplete()
	{
		base.HideComplete();

		Action callback = onClosed;
		onClosed = null;
		if (callback != null)
		{
			callback();
		}
	}
}
