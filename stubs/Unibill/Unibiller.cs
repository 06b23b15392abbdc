// Stands in for the Unibill billing plugin: a store with the gem packs gems1..gems5 that answers every purchase
// as not paid (onPurchaseFailed) on the next engine frame. Only a test's own call to AllowNextPurchaseForTest
// lets the next purchase complete.
using System;
using UnityEngine;

public enum UnibillState
{
	SUCCESS
}

public class PurchasableItem
{
	string _id;
	string _localizedPriceString;

	public PurchasableItem(string id, string localizedPriceString)
	{
		_id = id;
		_localizedPriceString = localizedPriceString;
	}

	public string Id
	{
		get { return _id; }
	}

	public string localizedPriceString
	{
		get { return _localizedPriceString; }
	}
}

public class PurchaseEvent
{
	PurchasableItem _purchasedItem;

	public PurchaseEvent(PurchasableItem purchasedItem)
	{
		_purchasedItem = purchasedItem;
	}

	public PurchasableItem PurchasedItem
	{
		get { return _purchasedItem; }
	}
}

public static class Unibiller
{
	static readonly PurchasableItem[] _items =
	{
		new PurchasableItem("gems1", "$0.99"),
		new PurchasableItem("gems2", "$1.99"),
		new PurchasableItem("gems3", "$3.99"),
		new PurchasableItem("gems4", "$6.99"),
		new PurchasableItem("gems5", "$12.99")
	};

	static bool _initialised;
	static bool _allowNextPurchase;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseCancelled;

	public static bool Initialised
	{
		get { return _initialised; }
	}

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return _items; }
	}

	public static void Initialise()
	{
		_initialised = true;
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	// Test-only: the next purchase is paid. Nothing in the game, the host or its settings calls this.
	public static void AllowNextPurchaseForTest()
	{
		_allowNextPurchase = true;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		bool paid = _allowNextPurchase;
		_allowNextPurchase = false;
		UnibillStoreAnswer.Post(item, paid);
	}

	internal static void Answer(PurchasableItem item, bool paid)
	{
		Debug.Log("Unibill: purchase of " + item.Id + (paid ? " completed" : " failed (not paid)"));
		if (paid)
		{
			if (onPurchaseCompleteEvent != null)
			{
				onPurchaseCompleteEvent(new PurchaseEvent(item));
			}
		}
		else if (onPurchaseFailed != null)
		{
			onPurchaseFailed(item);
		}
	}
}

// The store's answer arrives on the next frame, as a store's would after its own dialog.
class UnibillStoreAnswer : MonoBehaviour
{
	PurchasableItem _item;
	bool _paid;

	internal static void Post(PurchasableItem item, bool paid)
	{
		GameObject go = new GameObject("UnibillStoreAnswer");
		DontDestroyOnLoad(go);
		UnibillStoreAnswer answer = go.AddComponent<UnibillStoreAnswer>();
		answer._item = item;
		answer._paid = paid;
	}

	void Update()
	{
		Destroy(gameObject);
		Unibiller.Answer(_item, _paid);
	}
}
