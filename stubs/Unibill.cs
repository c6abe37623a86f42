// Stand-in for the Unibill billing library and its store. The inventory is read from the game's
// Resources; the store answers every purchase unpaid (failed). Only a test's own call completes one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem
{
    public string Id;
    public string name;
}

public class PurchaseEvent
{
    public PurchasableItem PurchasedItem;
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

    public static PurchasableItem[] AllPurchasableItems = new PurchasableItem[0];
    static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

    public static void Initialise()
    {
        TextAsset inventory = Resources.Load("unibillInventory.json") as TextAsset;
        if (inventory == null)
        {
            if (onBillerReady != null) onBillerReady(UnibillState.CRITICAL_ERROR);
            return;
        }
        AllPurchasableItems = JsonDocument.Parse(inventory.text).RootElement.GetProperty("items").EnumerateArray()
            .Select(i => new PurchasableItem { Id = i.GetProperty("id").GetString(), name = i.GetProperty("name").GetString() }).ToArray();
        if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
    }

    public static void initiatePurchase(PurchasableItem item)
    {
        Debug.Log("Store (stand-in): " + item.Id + " not paid");
        if (onPurchaseFailed != null) onPurchaseFailed(item);
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        int count;
        return purchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
    }

    /// <summary>For a test's own call only: the store reports the item as paid.</summary>
    public static void CompletePurchaseForTest(PurchasableItem item)
    {
        purchaseCounts[item.Id] = GetPurchaseCount(item) + 1;
        if (onPurchaseCompleteEvent != null) onPurchaseCompleteEvent(new PurchaseEvent { PurchasedItem = item });
    }
}
