/*
 * Runs the purchase confirmation dialog for one SKU, which callers choose through static setters
 * before the scene opens. InternalStart fills the item name, price and quantity bindings, pauses
 * away-from-keyboard detection, and arms one-click mode when m_InstantPurchase was set; it runs
 * again whenever the lightbox closes. Each frame UpdateWallet compares the account balance with
 * the price and, in one-click mode, starts a delayed automatic ConfirmPurchase once the player can
 * pay. ConfirmPurchase buys through mtx and reports the result with TUUIEvent_ConfirmPurchase,
 * while cancel and error paths close the scene or show an error.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIPOSConfirmation : TUUIBaseScene
{
    /// <summary>
    /// Used once: InternalStart sets it back to false after enabling one-click mode, so each
    /// opening must set it again.
    /// </summary>
    public static bool m_InstantPurchase;
    private static string m_itemName;
    /// <summary>
    /// Static so callers can set the SKU before the dialog exists; these values persist across
    /// dialogs until they are set again.
    /// </summary>
    private static MTXSku m_sku;

    private DetectAwayFromKeyboard m_afkDetectionComponent;
    /// <summary>
    /// Makes sure the per-frame UpdateWallet starts AutoPurchase at most once per instance;
    /// rerunning InternalStart does not reset it.
    /// </summary>
    private bool m_bAutoPurchaseStarted;
    private bool m_bOneClickPurchaseEnabled;
    private bool m_bOneClickPurchaseErrorOccurred;
    /// <summary>
    /// True while the dialog is ready to buy. ConfirmPurchase proceeds only while it is true and
    /// sets it false, so a second confirm during a pending purchase does nothing; the error
    /// callback sets it back to true.
    /// </summary>
    private bool m_bWaiting;
    private bool m_canAfford = true;
    private double _assetRelics;
    private uint _assetEnergon;
    public string RawEnergonSpriteName = "Icon_RawEnergon";
    public string RefinedEnergonSpriteName = "Icon_RefinedEnergon";
    private string _errorMessage;
    private string _quantity;

    /// <summary>
    /// Lets the purchase error callback skip UI updates if it arrives after the scene is destroyed.
    /// </summary>
    private bool m_bDestroyed = false;

    // Used for "instant purchase" from inventory
    // Caller must set gameItemSKU before opening this dialog.
    private static int m_gameItemUID = -1;
    /// <summary>
    /// A value of -1 means no inventory item: InternalStart skips the name lookup and purchasedUID
    /// stays -1 in the success event.
    /// </summary>
    public static int gameItemUID { set { m_gameItemUID = value; } }
    public static MTXSku gameItemSKU { set { m_sku = value; } }
    public static String itemName { set { m_itemName = value; } }

    /// <summary>
    /// Like the properties below, the setter stores the value and pushes it to the UI binding of
    /// the same name, so field and display agree when set through the property.
    /// </summary>
    bool OneClickPurchaseEnabled
    {
        get
        {
            return m_bOneClickPurchaseEnabled;
        }
        set
        {
            m_bOneClickPurchaseEnabled = value;
            this.SetProperty("OneClickPurchaseEnabled", value);
        }
    }

    bool OneClickPurchaseErrorOccurred
    {
        get
        {
            return m_bOneClickPurchaseErrorOccurred;
        }
        set
        {
            m_bOneClickPurchaseErrorOccurred = value;
            this.SetProperty("OneClickPurchaseErrorOccurred", value);
        }
    }

    bool waiting
    {
        get
        {
            return m_bWaiting;
        }
        set
        {
            m_bWaiting = value;
            this.SetProperty("Waiting", value);
        }
    }

    bool CanAfford
    {
        get
        {
            return m_canAfford;
        }
        set
        {
            m_canAfford = value;
            this.SetProperty("CanAfford", value);
        }
    }

    string assetName
    {
        set
        {
            this.SetProperty("PurchaseItem.AssetName", value);
        }
    }


    double assetRelics
    {
        get
        {
            return _assetRelics;
        }
        set
        {
            _assetRelics = value;
            this.SetProperty("PurchaseItem.Relics", _assetRelics.ToString());
        }
    }

    uint assetEnergon
    {
        get
        {
            return _assetEnergon;
        }
        set
        {
            _assetEnergon = value;
            // Zero shows an empty string and turns UseEnergon off; for example, 100 shows "100"
            // with UseEnergon true.
            this.SetProperty("PurchaseItem.Energon", _assetEnergon > 0 ? _assetEnergon.ToString() : string.Empty);
            this.SetProperty("PurchaseItem.UseEnergon", _assetEnergon != 0);
        }
    }

    string errorMessage
    {
        get
        {
            return _errorMessage;
        }
        set
        {
            _errorMessage = value;
            // Only a non-empty value updates the display, and it shows the generic purchase-failed
            // text rather than the stored message.
            if (!String.IsNullOrEmpty(value))
            {
                this.SetProperty("ErrorMessage",TextManager.Text(TextID.MTXStorePurchaseFailed));
            }
        }
    }

    string quantity
    {
        get
        {
            // Stored with a leading plus for display and read back with every plus removed; for
            // example, setting "5" shows "+5" and reads as "5".
            return _quantity.Replace("+", string.Empty);
        }
        set
        {
            _quantity = "+" + value;
            this.SetProperty("PurchaseItem.Quantity", _quantity);
        }
    }

    protected override void InternalOnDestroy()
    {
        if(m_afkDetectionComponent != null)
        {
            m_afkDetectionComponent.SetStopDetecting(false);
        }

        // Removes the handler added in Awake, so a later lightbox close does not rerun
        // InternalStart on this destroyed scene.
        ClientApplication.instance.OnLightboxClose -= new EventHandler(HandleOnLightBoxClose);

        m_bDestroyed = true;
    }

    private void Awake()
    {
        // When the lightbox closes, for example after buying more currency, InternalStart runs
        // again to refresh the scene. InternalOnDestroy removes the handler.
        ClientApplication.instance.OnLightboxClose += new EventHandler(HandleOnLightBoxClose);
    }

    void HandleOnLightBoxClose(object sender, EventArgs e)
    {
        InternalStart();
    }

    protected override void InternalUpdate()
    {
        UpdateWallet();
    }

    protected override void InternalStart()
    {
        // preview in editor
        if (TUUIRoot.instance == null)
        {
            assetName = "some awesome asset name";
            assetRelics = 2999;
            assetEnergon = 100;
            this.SetProperty("PurchaseItem.EnergonIcon", RawEnergonSpriteName);
        }       

        if (m_gameItemUID >= 0)
        {
            // The database name is lowercased and then title-cased; when it comes back empty, the
            // caller's static item name is used instead.
            string itemName=GameItemDatabase.GetItemName(m_gameItemUID).ToLower();
            if (String.IsNullOrEmpty(itemName))
            {
                itemName = m_itemName;
            }
            assetName = StringExtensions.ToTitleCase(itemName);
        }
        if (m_sku != null)
        {
            // The price is the SKU's RMTC amount and the quantity comes from its first item; for
            // example, a quantity of 3 shows "+3" with ShowQuantity on, while 1 hides it.
            assetRelics = m_sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC).Amount;
            quantity = m_sku.Items[0].Quantity.ToString();
            this.SetProperty("PurchaseItem.ShowQuantity", m_sku.Items[0].Quantity > 1);
        }

        m_afkDetectionComponent = RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard();

        // Follows whatever assetEnergon holds, which only the editor preview sets in this code.
        this.SetProperty("CreditBalance.UseEnergon", _assetEnergon != 0);
        this.SetProperty("BalanceRemaining.UseEnergon", _assetEnergon != 0);

        errorMessage = null;

        this.SetProperty("CreditBalance.Energon", string.Empty);
        this.SetProperty("CreditBalance.EnergonIcon", RefinedEnergonSpriteName);

        this.SetProperty("BalanceRemaining.Energon", string.Empty);
        this.SetProperty("BalanceRemaining.EnergonIcon", RefinedEnergonSpriteName);

        // Arms the dialog for one purchase before the wallet is first read.
        waiting = true;

        // Paused while the dialog is open and resumed in InternalOnDestroy.
        m_afkDetectionComponent.SetStopDetecting(true);

        OneClickPurchaseEnabled = false;
        OneClickPurchaseErrorOccurred = false;

		if (m_InstantPurchase)
		{
            Debug.Log("Enabling instant purchase...");
            m_InstantPurchase = false;
            OneClickPurchaseEnabled = true;
		}

        UpdateWallet();
    }

    void UpdateWallet()
    {
        if (mtx != null)
        {
            MTXWalletSummary wallet = mtx.GetWallet(MTXWalletIDType.ACCOUNT);
            if (wallet != null)
            {
                uint balance = wallet.GetBalance(MTXCurrency.RMTC);
                this.SetProperty("CreditBalance.Relics", balance.ToString());

                // Both values are cast to int before subtracting, so a shortfall shows as a
                // negative number; for example, a balance of 2500 against a price of 2999 gives
                // -499, so CanAfford is false and the negative markup prefix is used.
                int remainder = ((int)balance - (int)assetRelics);
                this.SetProperty("BalanceRemaining.Relics", (remainder >= 0 ? "[ffffc2]" : "[ff0000]") + remainder.ToString() + "[-]");

                CanAfford = remainder >= 0;

                // In one-click mode, an affordable wallet starts AutoPurchase once. An
                // unaffordable one sets the error, waiting and OneClickPurchaseErrorOccurred again
                // on every frame until the balance covers the price.
                if (OneClickPurchaseEnabled)
                {
                    if (CanAfford)
                    {
                        if (!m_bAutoPurchaseStarted)
                        {
                            m_bAutoPurchaseStarted = true;
                            StartCoroutine(AutoPurchase());
                        }
                    }
                    else
                    {
                        errorMessage = "[ff0000]INSUFFICIENT FUNDS...";
                        waiting = true;

                        OneClickPurchaseErrorOccurred = true;
                    }
                }
            }
        }
    }

    void OnInventoryChanged()
    {
        // Hides the purchasing indicator and asks the root to close this scene without sending a
        // confirmation event.
        this.SetProperty("ShowPurchasing", false);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);

    }

    private IEnumerator AutoPurchase()
    {
        // The delay leaves time for CancelPurchase to set m_bCancelClicked, which makes
        // ConfirmPurchase return without buying.
        yield return new WaitForSeconds(0.75f);

        Debug.Log("AutoPurchase...");

        ConfirmPurchase();

    }

	bool m_bCancelClicked = false;

    public class TUUIEvent_ConfirmPurchase : TUUIEvent
    {
        /// <summary>
        /// Stays -1 unless the success callback fills it with m_gameItemUID.
        /// </summary>
        public int purchasedUID = -1;
        public bool bConfirmed = true;

        public TUUIEvent_ConfirmPurchase( bool bSrcConfirmed = true )
        {
            bConfirmed = bSrcConfirmed;
        }
    }

    private void CancelPurchase()
    {
        m_bCancelClicked = true;	// In case of delayed auto-click.
        // Listeners receive the negative confirmation before the close request.
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_ConfirmPurchase(false), true);
        EventDispatcher.instance.DispatchEvent( new TUUIRoot.TUUIEvent_CloseScene( this.gameObject, false ), true );
    }

    public class TUUIEvent_POSConfirmClicked : TUUIEvent
    {
        public TUUIEvent_POSConfirmClicked()
        {
        }
    }

    private void ConfirmPurchase()
    {
        if (m_bCancelClicked)
            return;

        //*** Event: UIPOSConfirmation_POSConfirmClicked ***
        TUUIEvent_POSConfirmClicked click = new TUUIEvent_POSConfirmClicked();
        // The click event and ShowPurchasing are sent even when the purchase below is skipped
        // because waiting is false or mtx or the SKU is missing.
        EventDispatcher.instance.DispatchEvent(click, true);

        this.SetProperty("ShowPurchasing", true);

        if (waiting && mtx != null && m_sku != null)
        {
            waiting = false;
            // An empty point-of-sale name logs a warning and returns before any purchase call.
            string posName = mtx.GetPointOfSaleNameBySku(m_sku);

            if (string.IsNullOrEmpty(posName))
            {
                Logging.Logger.Warning(UILog.UI_SCENES, "Could not find point of sale name.");
                return;
            }

            MarketplaceOffer price = m_sku.GetPriceStrategyByCurrency(MTXCurrency.RMTC);

            // On success, a confirmed event carrying m_gameItemUID is sent. On failure, if the
            // scene still exists, the indicator is hidden, an error is built from the error code
            // with underscores turned into spaces, waiting is re-armed, and the one-click error is
            // flagged.
            mtx.PurchaseSku(MTXWalletIDType.ACCOUNT, posName, m_sku, price, () =>
                {
                    Logging.Logger.InfoFormat(UILog.UI_SCENES, "Purchase of SKU: {0} ({1}) from POS: {2} for price ref: {3} was succssful.", m_sku.Id, m_sku.Name, posName, price.Reference);

					//*** Event: UIPOSConfirmation_POSConfirmed ***
					TUUIEvent_ConfirmPurchase confirm = new TUUIEvent_ConfirmPurchase(true);
					confirm.purchasedUID = m_gameItemUID;
					EventDispatcher.instance.DispatchEvent(confirm, true);

                    return; // success, inventory change in NetIndividualDataClient.HandleInventoryChanged.
                },
                (MarketplaceError error) =>
                {
                    Logging.Logger.ErrorFormat(UILog.UI_SCENES, "Purchase of SKU: {0} ({1}) from POS: {2} for price ref: {3} failed (Error code: {4}).", m_sku.Id, m_sku.Name, posName, price.Reference, error);


                    if (!m_bDestroyed)
                    {
                        this.SetProperty("ShowPurchasing", false);
                        errorMessage = "[ff0000]" + error.ToString().Replace('_',' ') + "[-]";

                        waiting = true;

                        if( OneClickPurchaseEnabled )
                        {
                            OneClickPurchaseErrorOccurred = true;
                        }
                    }

                    return;
                }
            );
            return;
        }
    }

    public void OnGetMoreClicked()
    {
        MTXWalletSummary wallet = mtx.GetWallet(MTXWalletIDType.ACCOUNT);
        if (wallet != null)
        {
            uint balance = wallet.GetBalance(MTXCurrency.RMTC);
            // The shortfall is price minus balance. A shortfall of 1000 or less, including a
            // balance that already covers the price, opens the first lightbox target; a larger one
            // opens the second. For example, a price of 2999 and a balance of 1500 give 1499,
            // which opens the second.
            if (assetRelics - balance <= 1000)
            {
                ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=tfurelicsa1", true);
            }
            else
            {
                ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=tfurelicsa2", true);
            }
        }
    }

    public void ErrorDialogOK()
    {
        // Closes the scene without sending any ConfirmPurchase event.
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, false), true);
    }
}
