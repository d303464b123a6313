// Stand-in for the Unibill in-app purchase plugin (Unibiller, UnibillState, PurchasableItem): items
// come from Unibill/inventory.json beside the assembly; every purchase fails (unpaid) unless a test
// sets TestPurchasesSucceed, and then completes with a store-style receipt made from the payload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Unibill;
using UnityEngine;

public enum UnibillState { SUCCESS, CRITICAL_ERROR }

public class PurchasableItem
{
	internal PurchasableItem(string id, string title, string description, decimal price)
	{
		Id = id;
		localizedTitle = title;
		localizedDescription = description;
		priceInLocalCurrency = price;
		isoCurrencySymbol = "USD";
		localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		AvailableToPurchase = true;
	}

	public string Id { get; private set; }
	public bool AvailableToPurchase { get; private set; }
	public string localizedTitle { get; private set; }
	public string localizedDescription { get; private set; }
	public string isoCurrencySymbol { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public string localizedPriceString { get; private set; }
	public string receipt { get; internal set; }
}

public static class Unibiller
{
	static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	static int lastOrder;

	// Set only by tests: purchases then complete instead of failing.
	public static bool TestPurchasesSucceed;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	// Never raised: this store neither defers, refunds nor restores purchases.
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];
	public static UnibillError[] Errors { get; private set; } = new UnibillError[0];

	// Host side: a new run of the game starts with no listeners from the last one.
	public static void Reset()
	{
		onBillerReady = null;
		onPurchaseCompleteEvent = null;
		onPurchaseFailed = null;
	}

	public static void Initialise()
	{
		var items = new List<PurchasableItem>();
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Unibill", "inventory.json"))))
			foreach (JsonElement e in doc.RootElement.EnumerateArray())
				items.Add(new PurchasableItem(e.GetProperty("id").GetString(), e.GetProperty("title").GetString(),
					e.GetProperty("description").GetString(), e.GetProperty("price").GetDecimal()));
		AllPurchasableItems = items.ToArray();
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	// This stand-in keeps no local record of past transactions, so there is nothing to clear.
	public static void clearTransactions()
	{
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return Array.Find(AllPurchasableItems, item => item.Id == id);
	}

	public static void initiatePurchase(string purchasableId, string developerPayload = "")
	{
		initiatePurchase(GetPurchasableItemById(purchasableId), developerPayload);
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload = "")
	{
		Debug.Log("Unibiller.initiatePurchase " + item.Id);
		// The store answers once its own purchase screen closes: after the caller returns, on the main loop.
		Task.Factory.StartNew(() => Answer(item, developerPayload), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Current);
	}

	static void Answer(PurchasableItem item, string developerPayload)
	{
		if (!TestPurchasesSucceed) {
			if (onPurchaseFailed != null) onPurchaseFailed(new PurchaseFailedEvent(PurchaseFailureReason.USER_CANCELLED));
			return;
		}
		string json = JsonSerializer.Serialize(new Dictionary<string, string> {
			{ "developerPayload", developerPayload }, { "orderId", "order" + (++lastOrder).ToString("D4") }, { "productId", item.Id } }, plain);
		string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
		item.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", signature } }, plain);
		if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent(item, item.receipt));
	}
}
