/*
 * Result screen shown after a purchase: success or failure is inferred from which flow location
 * led here, and the title label is set to match. OK then routes back to battle, base building or
 * the shop.
 */
using UnityEngine;

public class Purchase_Success_Failure : ProjectScreenBase 
{
	private bool isSuccess;
	
	public UILabel _titleLabel;

	private const string SUCCESS_LOCATION = "FrontEndFlow.ShopFlow.PurchaseSuccessful";
	private const string SUCCESS_LOCATION_HUD = "FrontEndFlow.BattleFlow.BattleShopFlow.PurchaseSuccessful";
	private const string SUCCESS_LOCATION_OVER = "FrontEndFlow.BattleFlow.BattleShopFlowOver.PurchaseSuccessful";
	
	protected override void OnShowScreen() 
	{
		base.OnShowScreen();
		
		// Success only when the location is one of the three PurchaseSuccessful paths; any other
		// location, or no FlowFacade, counts as failure.
		isSuccess = Facades<FlowFacade>.Instance != null &&
			( (Facades<FlowFacade>.Instance.CurrentLocation == SUCCESS_LOCATION) || (Facades<FlowFacade>.Instance.CurrentLocation == SUCCESS_LOCATION_HUD) || (Facades<FlowFacade>.Instance.CurrentLocation == SUCCESS_LOCATION_OVER) );
		
		if( _titleLabel != null )
		{	
			_titleLabel.text = isSuccess ? "Purchase Succeeded!" : "Purchase Failed!";
		}
		
		ResourcesOverlay.Instance.collectResourcesFrom(null);
	}
	
	public void OnOKPressed()
	{
        ProjectScreenBase.SoundGUIPress();
		if(BattleGameplayController._pInstance != null)
		{
			if(BattleGameplayController._pInstance != null && BattleGameplayController._pInstance._pPaused)
			{
				BattleGameplayController._pInstance.Unpause();
			}	
			// In battle, success returns to BattleModeOver when reached from the battle-over shop
			// and to BattleModeHUD otherwise; failure returns to Shop.
			navigate(isSuccess ? Facades<FlowFacade>.Instance.CurrentLocation == SUCCESS_LOCATION_OVER ? "BattleModeOver" : "BattleModeHUD" : "Shop", false);
		}
		else
		{		
			BaseBuilding.Instance.suspendRaycast();
			navigate(isSuccess ? "BaseBuilding" : "Shop", false);
		}
	}	
}
