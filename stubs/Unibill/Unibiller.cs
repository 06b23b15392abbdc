// Stands in for the Unibill billing plugin: a store with the gem packs gems1..gems5 that answers every purchase
// as not paid (onPurchaseFailed) on the next engine frame. Only a test's own call to AllowNextPurchaseForTest
// lets the next purchase complete.
using System;
using System.Collections.Generic;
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

	static UnibillStore _store;
	static bool _allowNextPurchase;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseCancelled;

	// The biller lives for the app session: an engine reset ends it.
	public static bool Initialised
	{
		get { return _store != null && _store._initialised; }
	}

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return _items; }
	}

	public static void Initialise()
	{
		Store()._initialised = true;
		Raise(onBillerReady, UnibillState.SUCCESS);
	}

	// Test-only: the next purchase is paid. Nothing in the game, the host or its settings calls this.
	public static void AllowNextPurchaseForTest()
	{
		_allowNextPurchase = true;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload)
	{
		Store()._pending.Add(new PurchaseEvent(item));
		Store()._pendingPaid.Add(_allowNextPurchase);
		_allowNextPurchase = false;
	}

	internal static void Answer(PurchaseEvent purchase, bool paid)
	{
		Debug.Log("Unibill: purchase of " + purchase.PurchasedItem.Id + (paid ? " completed" : " failed (not paid)"));
		if (paid)
		{
			Raise(onPurchaseCompleteEvent, purchase);
		}
		else
		{
			Raise(onPurchaseFailed, purchase.PurchasedItem);
		}
	}

	static UnibillStore Store()
	{
		if (_store == null)
		{
			GameObject go = new GameObject("Unibiller");
			UnityEngine.Object.DontDestroyOnLoad(go);
			_store = go.AddComponent<UnibillStore>();
		}
		return _store;
	}

	// Handlers on objects destroyed since they subscribed are skipped.
	static void Raise<T>(Action<T> handlers, T argument)
	{
		if (handlers == null)
		{
			return;
		}
		Delegate[] list = handlers.GetInvocationList();
		for (int i = 0; i < list.Length; i++)
		{
			object target = list[i].Target;
			if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
			{
				continue;
			}
			((Action<T>)list[i])(argument);
		}
	}
}

// The biller's session object: it answers the purchases asked for in one frame on the next frame, as a store
// answers after its own dialog.
class UnibillStore : MonoBehaviour
{
	internal bool _initialised;
	internal List<PurchaseEvent> _pending = new List<PurchaseEvent>();
	internal List<bool> _pendingPaid = new List<bool>();

	void Update()
	{
		PurchaseEvent[] pending = _pending.ToArray();
		bool[] paid = _pendingPaid.ToArray();
		_pending.Clear();
		_pendingPaid.Clear();
		for (int i = 0; i < pending.Length; i++)
		{
			Unibiller.Answer(pending[i], paid[i]);
		}
	}
}
