/*
 * Fills the starter pack popup for the package ID stored under
 * Shop.ShopBundlePopup.SelectedPackageID, writing its price and one StarterPackItemN property
 * group per item in the package's SKU. Buying opens a web billing lightbox. When the lightbox
 * closes, away-from-keyboard detection resumes and the popup closes itself. The lightbox handler
 * is added in InternalStart and removed in InternalOnDestroy.
 */
using System;
using UnityEngine;
using WelreLia;
using PointOfSale = MarketplaceCatalog;
using SKU = MTXSku;
using Item = MarketplaceItem;

public class UIStarterPackPopUp : TUUIBaseScene
{
    private string m_selectedPackageName;

    protected override void InternalStart()
    {
        ClientApplication.instance.OnLightboxClose += OnLightboxClose;
        m_selectedPackageName = DataStoreManager.instance.GetValue<string>("Shop.ShopBundlePopup.SelectedPackageID");
        Debug.Log(m_selectedPackageName);
        SetPriceDataStores();
        SetDataStoresForItems();
    }

    protected override void InternalOnDestroy()
    {
        ClientApplication.instance.OnLightboxClose -= OnLightboxClose;
    }

    /// <summary>
    /// The package price is stored in hundredths, so 1999 shows as 19.99, and 505 shows as 5.05
    /// because the remainder is padded to two digits.
    /// </summary>
    private void SetPriceDataStores()
    {
        SetProperty<string>("Currency", UIShop.GetPackageByID(m_selectedPackageName).currencyCode);
        int num = UIShop.GetPackageByID(m_selectedPackageName).price / 100;
        int num2 = UIShop.GetPackageByID(m_selectedPackageName).price % 100;
        SetProperty<string>("Price", num + "." + num2.ToString("D2"));
    }

    /// <summary>
    /// Each SKU item's external ID is resolved to a Booster or Consumable uid; any other section
    /// leaves the uid at -1 before the item database lookup. Item indices follow the order of items
    /// in the SKU.
    /// </summary>
    private void SetDataStoresForItems()
    {
        Package packageByID = UIShop.GetPackageByID(m_selectedPackageName);
        PointOfSale pointOfSale = mtx.GetPointOfSale("packages");
        SKU skuByExternalId = pointOfSale.GetSkuByExternalId(packageByID.externalID);
        for (int i = 0; i < skuByExternalId.Items.Length; i++)
        {
            Item item = skuByExternalId.Items[i];
            global::System.Type uIDSectionFromFullName = UidUtils.GetUIDSectionFromFullName(item.ItemExternalId);
            int num = -1;
            if (uIDSectionFromFullName == typeof(Booster))
            {
                num = UidUtils.GetUIDValueFromFullName<Booster>(item.ItemExternalId);
            }
            else if (uIDSectionFromFullName == typeof(Consumable))
            {
                num = UidUtils.GetUIDValueFromFullName<Consumable>(item.ItemExternalId);
            }
            PresentationInventoryItem inventoryItem = UIShop.GetInventoryItem(GameItemDatabase.GetItem(num), skuByExternalId);
            SetDataStoreValuesForItem("StarterPackItem" + i, inventoryItem);
        }
    }

    private void SetDataStoreValuesForItem(string dataStoreName, PresentationInventoryItem pii)
    {
        SetProperty<string>(dataStoreName + ".Amount", pii.batchQuantity.ToString());
        SetProperty<string>(dataStoreName + ".Name", pii.name);
        SetProperty<string>(dataStoreName + ".Desc", pii.description);
        SetProperty<string>(dataStoreName + ".Sprite", pii.icon);
        // Amount and duration are shown only when they are above 1.
        SetProperty<bool>(dataStoreName + ".ShowAmount", pii.batchQuantity > 1);
        SetProperty<bool>(dataStoreName + ".ShowDuration", pii.duration > 1.0);
        SetProperty<bool>(dataStoreName + ".ShowWeaponIcon", true);
        SetProperty<bool>(dataStoreName + ".ShowAbilityCategory", true);
        SetProperty<string>(dataStoreName + ".AbilityCategoryIcon", pii.abilityCategory.ToString());
        SetProperty<string>(dataStoreName + ".AbilityCategory", HangarLogicHandler.GetAbilityCategoryString(pii.abilityCategory));
        SetProperty<string>(dataStoreName + ".DurationText", pii.GetFormattedDuration());
        SetProperty<string>(dataStoreName + ".Quantity", pii.quantity.ToString());
    }

    public void OnCloseClicked()
    {
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(base.gameObject.name));
    }

    /// <summary>
    /// The billing page is chosen by the website pack name mapped from the selected package ID; an
    /// ID missing from that map makes the lookup throw.
    /// </summary>
    public void OnBuyClicked()
    {
        ClientApplication.instance.ShowLightbox("weblogin", "loginform.ws?mod=billing_core&ssl=1&dest=popupredirect.ws?externalName=" + UIShop.websitePackNamesForPackages[m_selectedPackageName]);
    }

    private void OnLightboxClose(object sender, EventArgs args)
    {
        RegistrySingleton<InputManager>.instance.GetDetectAwayFromKeyboard().SetStopDetecting(false);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(base.gameObject.name));
    }
}
