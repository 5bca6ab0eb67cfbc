// Stand-in for the Unibill in-app billing plug-in (Unibiller, PurchasableItem; Unibill: UnibillState; Unibill.Impl: PurchaseFailedEvent): answers unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using Unibill;
using Unibill.Impl;
using UnityEngine;

namespace Unibill
{
	public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }
}

public class PurchasableItem
{
	public string Id { get; internal set; }
	public string name;
	public string description;
	public string localizedTitle;
	public string localizedPriceString;

	public override string ToString() { return Id + " (" + localizedTitle + ", " + localizedPriceString + ")"; }
}

/// <summary>
/// The store knows the game's products but nothing is ever paid for: every purchase fails as
/// cancelled by the user and nothing is owned. Only a test may let one purchase succeed, through
/// SucceedNextPurchaseForTest.
/// </summary>
public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<bool> onTransactionsRestored;

	const string Prefix = "com.belrolix.pokerpuzzle.product_";

	// The inventory: chips packs credit the "Chips" currency as Unibill's currency mapping did;
	// product_8 is the 10,000 chips offer, sharing product_3's description.
	static readonly PurchasableItem[] items =
	{
		Item(1, "1,000 Chips", "$0.99"),
		Item(2, "4,000 Chips", "$2.99"),
		Item(3, "10,000 Chips", "$4.99"),
		Item(4, "25,000 Chips", "$9.99"),
		Item(5, "75,000 Chips", "$19.99"),
		Item(6, "300,000 Chips", "$49.99"),
		Item(7, "Remove Ads", "$2.99"),
		Item(8, "10,000 Chips", "$2.99"),
		Item(9, "5 Lives", "$0.99"),
		Item(10, "15 Lives", "$1.99"),
		Item(11, "50 Lives", "$4.99"),
	};

	static readonly Dictionary<string, decimal> chipsCredited = new Dictionary<string, decimal>
	{
		{ Prefix + 1, 1000 }, { Prefix + 2, 4000 }, { Prefix + 3, 10000 }, { Prefix + 4, 25000 },
		{ Prefix + 5, 75000 }, { Prefix + 6, 300000 }, { Prefix + 8, 10000 },
	};

	static readonly Dictionary<string, decimal> balances = new Dictionary<string, decimal>();
	static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();
	static string succeedNext;

	public static PurchasableItem[] AllPurchasableItems { get { return items; } }

	public static void Initialise()
	{
		Debug.Log("Unibill: initialise (" + items.Length + " products)");
		PluginCallbacks.Post(() =>
		{
			if (onBillerReady != null)
				onBillerReady(UnibillState.SUCCESS);
		});
	}

	/// <summary>Fails as cancelled a frame later, unless a test has called SucceedNextPurchaseForTest for this item.</summary>
	public static void initiatePurchase(string itemId)
	{
		PurchasableItem item = items.FirstOrDefault(i => i.Id == itemId);
		bool succeed = item != null && succeedNext == itemId;
		succeedNext = null;
		Debug.Log("Unibill: purchase " + itemId + (succeed ? " - paid (test)" : " - cancelled, nothing is paid here"));
		PluginCallbacks.Post(() =>
		{
			if (succeed)
			{
				purchaseCounts[itemId] = GetPurchaseCount(itemId) + 1;
				if (chipsCredited.ContainsKey(itemId))
					CreditBalance("Chips", chipsCredited[itemId]);
				if (onPurchaseComplete != null)
					onPurchaseComplete(item);
			}
			else if (onPurchaseFailed != null)
			{
				onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.USER_CANCELLED, "The purchase was cancelled."));
			}
		});
	}

	/// <summary>
	/// For tests only, never called by the game or the start: the next initiatePurchase of itemId
	/// succeeds as if paid.
	/// </summary>
	internal static void SucceedNextPurchaseForTest(string itemId)
	{
		succeedNext = itemId;
	}

	public static int GetPurchaseCount(string itemId)
	{
		int count;
		return purchaseCounts.TryGetValue(itemId, out count) ? count : 0;
	}

	public static decimal GetCurrencyBalance(string currencyId)
	{
		decimal balance;
		return balances.TryGetValue(currencyId, out balance) ? balance : 0;
	}

	public static void CreditBalance(string currencyId, decimal amount)
	{
		balances[currencyId] = GetCurrencyBalance(currencyId) + amount;
	}

	/// <summary>Nothing was ever bought, so the restore completes with nothing restored.</summary>
	public static void restoreTransactions()
	{
		Debug.Log("Unibill: restore transactions - nothing owned");
		PluginCallbacks.Post(() =>
		{
			if (onTransactionsRestored != null)
				onTransactionsRestored(true);
		});
	}

	static PurchasableItem Item(int number, string title, string price)
	{
		return new PurchasableItem
		{
			Id = Prefix + number,
			name = title + " (Swap Drop Poker)",
			localizedTitle = title + " (Swap Drop Poker)",
			description = title,
			localizedPriceString = price,
		};
	}
}

namespace Unibill.Impl
{
	public enum PurchaseFailureReason { USER_CANCELLED }

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
		public string Message { get; private set; }

		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason, string message)
		{
			PurchasedItem = item;
			Reason = reason;
			Message = message;
		}
	}
}
