using System.Collections;
using UnityEngine;

public class TUUISniper : MonoBehaviour
{
    // Reticule colouring
    public Color SquareInactiveColour;
    public Color SquareActiveColour;

    // Animation tweens on
    TweenAlpha[] alphaTweens;

    // Storing the current state (active or inactive)
    bool currentState;

    // Used for checking the sniper's health status
    WeaponControlClient weaponControlClient;
    HealthComponent healthComponent;
    PlayerControlClient playerControlClient;
    WeaponData currentWeapon;

    // Used for marker resizing
    PlayerTargeting playerTargeting;
    GameObject localPlayer;

    void Start()
    {
        alphaTweens = GetComponentsInChildren<TweenAlpha>();

        // Caching the components
        weaponControlClient = IGameUI.GetWeaponControlComponent();
        healthComponent = IGameUI.GetHealthComponent();
        localPlayer = PlayerControlClient.localPlayer;

        // Initialising the PlayerTargeting component
        if (localPlayer)
        {
            playerTargeting = localPlayer.GetComponent<PlayerTargeting>();
        }

        // Square colour initialisation
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.OuterSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.MiddleSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareActiveColour);
    }

    void SetSniperActive()
    {
        // Runs every frame the scope is held active, not only on the transition, so the reload
        // sequence restarts on each frame that fire is pressed or held with a full clip.
        CheckReload();

        // currentState makes the tweens and the scope-in sound fire only on the inactive-to-active
        // transition, not every frame.
        if (!currentState)
        {
            currentState = true;

            // Animation switch
            foreach (TweenAlpha tween in alphaTweens)
            {
                tween.Play(true);
            }

            // Scope in SFX
            AudioManager.PostEvent("Weapons/Shared_Foley/Scopes/TypeA/Scope_In", Fabric.ActionType.PlaySound, gameObject);
        }
    }
    void SetSniperInactive()
    {
        // Same guard as in SetSniperActive: the tweens and the scope-out sound fire only on the
        // active-to-inactive transition.
        if (currentState)
        {
            currentState = false;

            // Animation switch
            foreach (TweenAlpha tween in alphaTweens)
            {
                tween.Play(false);
            }

            // Scope out SFX
            AudioManager.PostEvent("Weapons/Shared_Foley/Scopes/TypeA/Scope_Out", Fabric.ActionType.PlaySound, gameObject);
        }
    }

    void ClearAllSniperPanelAnimations()
    {
        // Reverse sanity check
        for (int i = 5; i >= 0; i--)
        {
            // I really have no other way of clearing things without iterating thru each one
            TUUIDataStore.instance.SetValue("SniperPanel.PanelLeftHandDetails.LeftRed" + i + "Active", false);
            TUUIDataStore.instance.SetValue("SniperPanel.PanelRightHandDetails.RightRed" + i + "Active", false);
            TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.LowerLineRed" + i, false);
            TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.UpperLineRed" + i, false);
        }

        // All three squares go to the inactive colour. Start and the end of the reload sequence
        // leave the inner one active.
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.OuterSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.MiddleSquareColour", SquareInactiveColour);
    }
    IEnumerator Coroutine_ReloadAnimation(float reloadTime)
    {
        // Got a bit fancy with the animations here. I originally had them async but some tweaking had switched it all around.
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareInactiveColour);
        // Counts down from 5 to 0, six steps, each reloadTime / 8 long. With a 2 s reload each
        // step is 0.25 s and the loop takes 1.5 s.
        int i = 5;
        do
        {
            // Turning lights off
            TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareInactiveColour);

            // Welcome to register hell!
            TUUIDataStore.instance.SetValue("SniperPanel.PanelLeftHandDetails.LeftRed" + i + "Active", true);
            TUUIDataStore.instance.SetValue("SniperPanel.PanelRightHandDetails.RightRed" + i + "Active", true);
            TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.LowerLineRed" + i, true);
            TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.UpperLineRed" + i, true);

            // Some sanity checking
            if (i <= 4)
            {
                TUUIDataStore.instance.SetValue("SniperPanel.PanelLeftHandDetails.LeftRed" + (i + 1) + "Active", false);
                TUUIDataStore.instance.SetValue("SniperPanel.PanelRightHandDetails.RightRed" + (i + 1) + "Active", false);
                TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.LowerLineRed" + (i + 1), false);
                TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.UpperLineRed" + (i + 1), false);
            }

            // "async" YIELD
            yield return new WaitForSeconds(reloadTime / 8);

            i -= 1;
        } while (i >= 0);

        // It's a bit of a dirty hack. I can't be bothered to code in a get on 6 red lights
        // Final reset
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelLeftHandDetails.LeftRed0Active", false);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelRightHandDetails.RightRed0Active", false);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.LowerLineRed0", false);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelUpperLowerLines.UpperLineRed0", false);

        // Final setting for completion animation
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.OuterSquareColour", SquareActiveColour);

        // With the six loop steps, these three waits make the whole sequence nine eighths of
        // reloadTime. A 2 s reload takes 2.25 s.
        yield return new WaitForSeconds(reloadTime / 8);

        // Second loop setting for reload completion animation 
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.OuterSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.MiddleSquareColour", SquareActiveColour);

        yield return new WaitForSeconds(reloadTime / 8);

        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.MiddleSquareColour", SquareInactiveColour);
        TUUIDataStore.instance.SetValue("SniperPanel.PanelSquares.InnerSquareColour", SquareActiveColour);

        yield return new WaitForSeconds(reloadTime / 8);

        yield return null;
    }
    void CheckReload()
    {
        // General bits and pieces
        currentWeapon = weaponControlClient.m_CurrentWeaponData;
        int currentClipSize = currentWeapon.m_ClipSize;
        int currentClipAmmo = weaponControlClient.AmmoInClip;

        // Warrior, why are you not reloading?! (checks if reloading is required)
        if (currentClipSize == currentClipAmmo)
        {
            // Checking for firing input
            if (InputManager.IsActionPressed(InputToAction.ActionIndex.FireWeapon, InputToAction.InputContext.InGame)
            || InputManager.IsActionHeld(InputToAction.ActionIndex.FireWeapon, InputToAction.InputContext.InGame))
            {
                // Stooooppppp it > stops any currently running reload animations
                StopCoroutine("Coroutine_ReloadAnimation");

                // Refresh my panel
                ClearAllSniperPanelAnimations();

                // Start a new animation
                StartCoroutine("Coroutine_ReloadAnimation", currentWeapon.m_ReloadTime);
            }
        }
    }

    // Position readjust code
    void ResizeSniperPanel()
    {
        // playerTargeting is only assigned once localPlayer exists, so this needs it set first.
        Rect reticuleRect = playerTargeting.GetReticuleRect();
        float width = reticuleRect.width * 1000;
        float height = reticuleRect.height * 1000;

        // The reticule size is multiplied by 1000 and divided by 300 to get the scale. A reticule
        // width of 0.3 becomes 300 and gives a scale of 1.
        float x = (width / 300);
        float y = (height / 300);

        gameObject.transform.localScale = new Vector3(x, y, 1f);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        // Cleared on any frame that has to fetch a component, so that frame the panel is forced
        // inactive and the conditions below skip the members just fetched.
        bool updateSniperState = true;

        // Caching my components
        if (!playerControlClient)
        {
            playerControlClient = IGameUI.GetPlayerControlComponent();
            updateSniperState = false;
        }
        if (!playerTargeting)
        {
            if (!localPlayer)
            {
                localPlayer = PlayerControlClient.localPlayer;
            }

            // I need some form of control over any NULLs
            if (localPlayer)
            {
                playerTargeting = localPlayer.GetComponent<PlayerTargeting>();
                updateSniperState = false;
            }
        }
        if (!weaponControlClient)
        {
            weaponControlClient = IGameUI.GetWeaponControlComponent();
            updateSniperState = false;
        }
        if (!healthComponent)
        {
            healthComponent = IGameUI.GetHealthComponent();
            updateSniperState = false;
        }

        // I only want one set of game core checks, if i change the sniper's isSniperHudActive function, it'll throw NREs all over the place
        if (updateSniperState && weaponControlClient.IsSniperHudActive()
            && healthComponent.m_Health > 0 && !playerControlClient.GetKnockedBack() && !playerControlClient.IsKnockedDown())
        {
            SetSniperActive();
        }
        else
        {
            SetSniperInactive();
        }
    }
}
