/*
 * Gem shop overlay: on show, each slot i is paired with store item i from Unibiller,
 * LOCAL_NODES[i] and WaitingForShop.GEM_AMMOUNTS[i], so all three must be in the same order. The
 * five buttons map to indices 0 to 4 in OnPurchasePressed, which starts the purchase; Back
 * unpauses any battle and cancels.
 */
using UnityEngine;

public class PurchaseGemsOverlay : ProjectScreenBase {
    public UILabel[] _gemTitles;
    public UISprite[] _gemImage;
    public UILabel[] _gemAmmounts;
    public UILabel[] _gemCosts;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		PurchasableItem[] items =  Unibiller.AllPurchasableItems;
        for (int i = 0; i < _gemCosts.Length; i++) 
		{
            if(_gemCosts[i] == null)
            {
                continue;
            }
            // Slots past the store's item list, or with a null item, show NULL for cost and title
            // and keep their sprite; the gem amount is still written.
            if (items.Length <= i || items[i] == null) 
            {
				_gemCosts[i].text = "NULL";
                _gemTitles[i].text = "NULL";
			}
            else
            {
                _gemCosts[i].text = items[i].localizedPriceString;
                _gemTitles[i].text = LocalisationFacade.Instance.GetString(LOCAL_NODES[i]);		    // Note must be in order
                _gemImage[i].spriteName = items[i].Id;	// Note must be in order
            }

            // Relies on WaitingForShop.Awake having filled GEM_AMMOUNTS.
            _gemAmmounts[i].text = "x" + WaitingForShop.GEM_AMMOUNTS[i].ToString();
		}
	}
    private static string[] LOCAL_NODES = 
    {
        "Purchase.Few",
        "Purchase.Handful",
        "Purchase.Pouch",
        "Purchase.Chest",
        "Purchase.Horde"
    };
	public void OnPurchaseGems1Pressed()
	{
		OnPurchasePressed(0);
	}

	public void OnPurchaseGems2Pressed()
	{
		OnPurchasePressed(1);
	}

	public void OnPurchaseGems3Pressed()
	{
		OnPurchasePressed(2);
	}

	public void OnPurchaseGems4Pressed()
	{
		OnPurchasePressed(3);
	}

	public void OnPurchaseGems5Pressed()
	{
		OnPurchasePressed(4);
	}

	public void OnPurchasePressed(int index)
	{
		PurchasableItem[] items =  Unibiller.AllPurchasableItems;
		if(items == null || items.Length <= index || items[index] == null)
		{
			return;
        }

        // Stored so WaitingForShop.OnPurchaseSucceededPressed can credit this pack's id.
        WaitingForShop.TEST_PURCHASE = items[index].Id;
        ProjectScreenBase.SoundGUIPress();
        navigate("OnBuy", false);
        Unibiller.initiatePurchase(items[index], "");
	}

	public override void OnBackPressed()
	{
        ProjectScreenBase.SoundGUIBack();

		if(BattleGameplayController._pInstance != null)
		{
			BattleGameplayController._pInstance.Unpause();
		}

		BaseBuilding.Instance.suspendRaycast();
		navigate("Cancel", false);
	}
}
