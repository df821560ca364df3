/*
 * Adds game-mode rules on top of the shared locator HUD. After the base LateUpdate it turns and
 * enlarges the marker on the local player, and it hides markers of players from another faction
 * unless they count as in combat.
 */
using UnityEngine;

public class TUUILocatorHUDGameModeInstance : TUUILocatorHUDInstance
{
    private ThirdPersonCamera m_ThirdPersonCamera;

    public override void LateUpdate()
    {
        // Base runs first, so the rotation, scale and visibility set below are the ones that hold
        // for this frame.
        base.LateUpdate();

        SetRotation();
        SetScale();
        HideEnemiesOutOfCombat();
    }

    private void SetRotation()
    {
        if (GetLocatorHUDComponent().transform.parent.gameObject == PlayerControlClient.localPlayer)
        {
            transform.rotation = Quaternion.Euler(180, 0, PlayerControlClient.localPlayer.transform.rotation.eulerAngles.y);
        }
    }

    private void SetScale()
    {
        // Every marker is reset to scale 2 each frame, and the local player's own marker is then
        // raised to 4.
        onScreenObject.transform.localScale = new Vector2(2, 2);

        if (GetLocatorHUDComponent().transform.parent.gameObject == PlayerControlClient.localPlayer)
        {
            onScreenObject.transform.localScale = new Vector2(4, 4);
        }
    }

    private void HideEnemiesOutOfCombat()
    {
        if (GetLocatorHUDComponent().transform.parent.gameObject.CompareTag("Player"))
        {
            bool show = true;

            Faction secondPlayerFaction = FactionProvider.GetFaction(GetLocatorHUDComponent().gameObject, true);
            Faction clientPlayerFaction = IGameUI.GetFactionClient();

            if (clientPlayerFaction != secondPlayerFaction)
            {
                show = false;
            }

            InCombatComponent secondPlayerCombat = GetLocatorHUDComponent().GetComponentInParents<InCombatComponent>();

            // A same-faction player is always shown; another faction's player is shown only if it
            // has an InCombatComponent whose OutOfCombatTime is below 4, so 2.5 shows and 6 hides.
            if ((secondPlayerCombat && (secondPlayerCombat.OutOfCombatTime < 4)) || show)
            {
                onScreenObject.SetActive(true);
            }
            else
            {
                onScreenObject.SetActive(false);
            }
        }
    }
}
