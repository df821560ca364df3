/*
 * Builds and maintains one radial selector panel. Each DefenceSelection is placed in the slot
 * given by its button position, where its icon, hover offset and scale, background colour and
 * hover-handler fields are filled in. Start reads the owner's raw energon before building the
 * slots and wires the cancel button to the first selection. Every frame Update recolours each slot
 * background against the current energon. Once the destroy flag is raised, it relocks the cursor,
 * plays the close sound and destroys the panel.
 */
using System.Collections.Generic;

using UnityEngine;

public class TUUISelectorHUD : MonoBehaviour
{
    /// <summary>
    /// These values index the seven-entry panel, icon and background arrays, so their order is the
    /// slot order.
    /// </summary>
    public enum ButtonPosition
    {
        L_LEFT,
        LEFT,
        U_LEFT,
        TOP,
        U_RIGHT,
        RIGHT,
        L_RIGHT,
    }

    public UILabel titleTextLabel;
    public Color canAffordColor;
    public Color cantAffordColor;
    public Color DisabledColor;
    /// <summary>
    /// Indexed by a selection's button position, so it needs an entry for every position that an
    /// enabled selection uses.
    /// </summary>
    public Vector3[] enabledHoverOffset = new Vector3[3];
    public Vector3 disabledHoverOffset;
    public Vector3 enabledTweenScale;
    public Vector3 disabledTweenScale;
    public GameObject[] iconPanelObjects = new GameObject[7];
    public GameObject[] iconIconObjects = new GameObject[7];
    public GameObject[] iconBGObject = new GameObject[7];
    public GameObject iconCancelPanelObject;

    /// <summary>
    /// Reused for whichever slot was set up or recoloured last; they hold no per-slot state.
    /// </summary>
    private UISprite iconSpriteComponent;
    private UISprite bgSpriteComponent;

    /// <summary>
    /// Cost of the slot currently being processed. UpdateAffordColours reads this field instead of
    /// taking a cost argument, so callers set it first.
    /// </summary>
    private int slotCost;

    [HideInInspector]
    public GameObject owningObject;
    [HideInInspector]
    public bool destroy;
    [HideInInspector]
    public List<DefenceSelection> selections;


    private TUUISelectorHUDCancel iconCancelComponent;
    /// <summary>
    /// Owner's raw energon, refreshed in Start and on every recolour.
    /// </summary>
    private int currentEnergon;

    private void SetupIcon(GameObject iconPanel, GameObject iconIcon, GameObject iconBG, DefenceSelection selection)
    {
        iconPanel.SetActive(true);
        iconSpriteComponent = iconIcon.GetComponent<UISprite>();
        bgSpriteComponent = iconBG.GetComponent<UISprite>();
        TUUISelectorHUDOnHover onHoverComponent = iconPanel.GetComponent<TUUISelectorHUDOnHover>();
        UIButtonOffset offsetComponent = iconPanel.GetComponent<UIButtonOffset>();
        UIButtonScale scaleComponent = iconPanel.GetComponent<UIButtonScale>();

        if (selection.disabled)
        {
            offsetComponent.hover = disabledHoverOffset;
        }
        else
        {
            offsetComponent.hover = enabledHoverOffset[(int)selection.buttonPosition];
        }
        if (selection.disabled)
        {
            scaleComponent.hover = disabledTweenScale;
        }
        else
        {
            scaleComponent.hover = enabledTweenScale;
        }

        iconSpriteComponent.spriteName = selection.icon;
        iconSpriteComponent.MakePixelPerfect();
        // The slot's cost is stored before its afford colour is checked against it.
        slotCost = selection.cost;

        if (currentEnergon >= slotCost)
        {
            bgSpriteComponent.color = canAffordColor;
        }
        else
        {
            bgSpriteComponent.color = cantAffordColor;
        }

        // Disabled takes precedence over affordability: the afford colour is set first and then
        // overwritten.
        if (selection.disabled)
        {
            bgSpriteComponent.color = DisabledColor;
        }

        // Copies the selection into the slot's hover handler, which uses these values for its
        // tooltip text, its colours and its press action.
        onHoverComponent.buildUIComponent = selection.buildUITrigger;
        onHoverComponent.playerRadialMenu = selection.playerRadialMenu;
        onHoverComponent.buttonAction = selection.buttonAction;
        onHoverComponent.buildName = selection.buildName;
        onHoverComponent.cost = selection.cost;
        onHoverComponent.displayNameID = selection.name;
        onHoverComponent.canAffordTextID = selection.canAffordTextID;
        onHoverComponent.cantAffordTextID = selection.cantAffordTextID;
        onHoverComponent.canAffordText = selection.canAffordText;
        onHoverComponent.cantAffordText = selection.cantAffordText;
        onHoverComponent.owningObject = owningObject;
        onHoverComponent.parentGameObject = gameObject;
        onHoverComponent.disabled = selection.disabled;
        onHoverComponent.useCenterText = selection.useCenterText;
    }

    private void SetupIcons()
    {
        foreach (DefenceSelection selection in selections)
        {
            SetupIcon(iconPanelObjects[(int)selection.buttonPosition], iconIconObjects[(int)selection.buttonPosition], iconBGObject[(int)selection.buttonPosition], selection);
        }
    }

    /// <summary>
    /// Re-reads the owner's energon on every call and recolours the slot against slotCost. For
    /// example, 50 energon against a cost of 75 gives cantAffordColor, and a disabled slot gets
    /// DisabledColor either way.
    /// </summary>
    private void UpdateAffordColours(GameObject iconBGObject, bool disabled)
    {
        bgSpriteComponent = iconBGObject.GetComponent<UISprite>();

        NetworkUserClient net = RegistrySingleton <NetworkUserSingleton>.instance.OwnerNetworkUser;
        currentEnergon = HangarManagerClient.GetTotalRawEnergon(net);

        if (currentEnergon >= slotCost)
        {
            bgSpriteComponent.color = canAffordColor;
        }
        else
        {
            bgSpriteComponent.color = cantAffordColor;
        }

        if (disabled)
        {
            bgSpriteComponent.color = DisabledColor;
        }
    }

    private void Start()
    {
        // Energon must be read before SetupIcons, which compares it against each slot's cost.
        NetworkUserClient net = RegistrySingleton <NetworkUserSingleton>.instance.OwnerNetworkUser;
        currentEnergon = HangarManagerClient.GetTotalRawEnergon(net);

        SetupIcons();

        iconCancelComponent = iconCancelPanelObject.GetComponent<TUUISelectorHUDCancel>();
        iconCancelComponent.parentGameObject = gameObject;
        iconCancelComponent.owningObject = owningObject;
        // The cancel button takes its build trigger and radial-menu flag from the first selection
        // only, so selections must hold at least one entry.
        iconCancelComponent.buildUIComponent = selections[0].buildUITrigger;
        iconCancelComponent.playerRadialMenu = !(selections[0].playerRadialMenu == null);

        AudioManager.PostEvent("GUI/Build_Interface_Appear", Fabric.ActionType.PlaySound, gameObject);
    }

    private void Update()
    {
        if (destroy)
        {
            InputManager.LockCursor(owningObject);
            AudioManager.PostEvent("GUI/Build_Interface_Disappear", Fabric.ActionType.PlaySound, gameObject.transform.root.parent);
            // Unity delays Destroy until after the current Update loop, so the recolour loop below
            // still runs once this frame.
            Destroy(gameObject);
        }

        foreach (DefenceSelection selection in selections)
        {
            // Set before each recolour because UpdateAffordColours reads the field rather than a
            // parameter.
            slotCost = selection.cost;
            UpdateAffordColours(iconBGObject[(int)selection.buttonPosition], selection.disabled);
        }
    }

    public void SetTitleText(string text)
    {
        titleTextLabel.text = text;
    }
}
