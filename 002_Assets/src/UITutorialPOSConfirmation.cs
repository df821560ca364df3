/*
 * Tutorial purchase confirmation scene. On start it raises the
 * Garage.Tutorial.PurchaseScreenActive flag and writes the price, balance and remaining balance as
 * strings to the data store; an OnClose event lowers the flag. Cancelling only closes the scene.
 * Confirming closes it and, while a tutorial sequence exists, un-greys garage bots and awards
 * tutorial bots if an owner network user exists, then reports the purchase.
 */
using UnityEngine;

public class UITutorialPOSConfirmation : TUUIBaseScene
{
	private void Awake()
	{
        EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.TUUIEventHandler_TUUIEvent_OnClose));
	}

    protected override void InternalOnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(new EventDispatcher.EventDelegate<TUUIScene.TUUIEvent_OnClose>(this.TUUIEventHandler_TUUIEvent_OnClose));
    }

    private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose evt)
    {
        TUUIDataStore.instance.SetValue<bool>("Garage.Tutorial.PurchaseScreenActive", false);
    }

	protected override void InternalStart()
	{
        TUUIDataStore.instance.SetValue<bool>("Garage.Tutorial.PurchaseScreenActive", true);
		int price = TutorialSequence.GetTutorialBotCost();
		int balance = TutorialSequence.GetTutorialFullRelicReward();
		// Reward minus cost, e.g. 800 - 500 = 300; a cost above the reward gives a negative value.
		int remaining = balance - price;
		
		// update the PoS buttons
		TUUIDataStore.instance.SetValue<string>("Garage.PoSPrice", price.ToString());
		TUUIDataStore.instance.SetValue<string>("Garage.PoSBalance", balance.ToString());
        TUUIDataStore.instance.SetValue<string>("Garage.PoSBalanceRemaining", remaining.ToString());
	}

	private void CancelPurchase()
	{
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);
	}
	
	private void ConfirmPurchase()
	{
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);
		if (TutorialSequence.instance)
		{
			NetworkUserClient networkUserClient = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
			if (networkUserClient != null)
			{
				GameObject garageObject = GameObject.Find("UIGarage");
				if (garageObject != null)
				{
					UIGarage garageUI = garageObject.GetComponent<UIGarage>();
					if (garageUI != null)
					{
						garageUI.UnGreyAllBots();
					}
				}

				HangarManagerClient.AwardTutorialBots_B();
			}
			// Runs even when no owner network user was found; in that case only the un-greying and
			// the award are skipped.
			TutorialSequence.instance.OnBotPurchased();
		}
	}
}
