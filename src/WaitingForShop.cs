/*
 * Waiting screen shown while a store purchase runs: Awake subscribes to Unibiller's complete,
 * failed and cancelled events and builds the shared gem amounts. Each event navigates to Success,
 * Failure or Cancelled, and a completed purchase first credits gems for the item's id. The same
 * outcomes can be triggered through OnPurchaseSucceededPressed and OnPurchaseFailedPressed, or by
 * setting doFakeSuccess or doFakeFailure, which Update consumes once.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class WaitingForShop : ProjectScreenBase {
    public const string GEMS_1_ID = "gems1";
    public const string GEMS_2_ID = "gems2";
    public const string GEMS_3_ID = "gems3";
    public const string GEMS_4_ID = "gems4";
    public const string GEMS_5_ID = "gems5";

    private const int GEMS_1 = 75;
    private const int GEMS_2 = 175;
    private const int GEMS_3 = 375;
    private const int GEMS_4 = 650;
    private const int GEMS_5 = 1250;


    /// <summary>
    /// Static copies of the pack sizes as ObscuredInt, assigned in Awake, so they hold the pack
    /// sizes only after an instance has woken.
    /// </summary>
    public static ObscuredInt GEMS_1_AMMOUNT;
    public static ObscuredInt GEMS_2_AMMOUNT;
    public static ObscuredInt GEMS_3_AMMOUNT;
    public static ObscuredInt GEMS_4_AMMOUNT;
    public static ObscuredInt GEMS_5_AMMOUNT;

    /// <summary>
    /// Pack amounts in id order gems1 to gems5; PurchaseGemsOverlay reads entry i for slot i.
    /// </summary>
    public static ObscuredInt[] GEM_AMMOUNTS;

    /// <summary>
    /// Id of the last pack chosen in PurchaseGemsOverlay, used when success is reported without a
    /// store event.
    /// </summary>
    public static string TEST_PURCHASE = "";

    public bool doFakeSuccess = false;
    public bool doFakeFailure = false;

    public UIButton _testSuccess;
    public UIButton _testFailure;

    private void Awake()
    {
        Unibiller.onPurchaseCompleteEvent += onPurchaseSuccess;
        Unibiller.onPurchaseFailed += onPurchaseFailed;
        Unibiller.onPurchaseCancelled += onPurchaseCancelled;

        GEMS_1_AMMOUNT = GEMS_1;
        GEMS_2_AMMOUNT = GEMS_2;
        GEMS_3_AMMOUNT = GEMS_3;
        GEMS_4_AMMOUNT = GEMS_4;
        GEMS_5_AMMOUNT = GEMS_5;

        GEM_AMMOUNTS = new ObscuredInt[] 
        { 
            GEMS_1_AMMOUNT, 
            GEMS_2_AMMOUNT, 
            GEMS_3_AMMOUNT, 
            GEMS_4_AMMOUNT,
            GEMS_5_AMMOUNT
        };
    }

    protected override void Update()
    {
        base.Update();
        // Each flag is cleared before acting, so one setting fires exactly once.
        if(doFakeSuccess)
        {
            doFakeSuccess = false;
            OnPurchaseSucceededPressed();
        }
        if(doFakeFailure)
        {
            doFakeFailure = false;
            OnPurchaseFailedPressed();
        }
    }

    public void onPurchaseSuccess( PurchaseEvent purchaseEvent ) 
    {
        credidGems(purchaseEvent.PurchasedItem.Id);
        navigate("Success", false);
    }

    public void onPurchaseFailed( PurchasableItem item ) 
    {
        navigate("Failure", false);
    }

    public void onPurchaseCancelled( PurchasableItem item ) 
    {
        navigate("Cancelled", false);
    }

    public void OnPurchaseSucceededPressed()
    {
        // An empty id credits nothing but still navigates to Success.
        if(!System.String.IsNullOrEmpty(TEST_PURCHASE))
        {
            credidGems(TEST_PURCHASE);
        }
        navigate("Success", false);
    }

	public void OnPurchaseFailedPressed()
    {
        navigate("Failure", false);
    }

    private void credidGems(string purchaseId)
    {
        // Cases match the GEMS_n_ID values; gems3 adds 375, and any other id adds nothing.
        switch (purchaseId)
        {
            case "gems1":
                GameDefines.GlobalDefines.Gems.AddToCurrency(GEMS_1_AMMOUNT);
                break;
            case "gems2":
                GameDefines.GlobalDefines.Gems.AddToCurrency(GEMS_2_AMMOUNT);
                break;
            case "gems3":
                GameDefines.GlobalDefines.Gems.AddToCurrency(GEMS_3_AMMOUNT);
                break;
            case "gems4":
                GameDefines.GlobalDefines.Gems.AddToCurrency(GEMS_4_AMMOUNT);
                break;
            case "gems5":
                GameDefines.GlobalDefines.Gems.AddToCurrency(GEMS_5_AMMOUNT);
                break;
        }
    }
}
