/*
 * Lets the group leader open a marker window with Q and tag the currently targeted enemy. Keys 1–8
 * choose one of IconNames, 9 sends "Remove", and 0 closes the window. A choice collects the view
 * ids of all group members and sends them, the marker name and the target's view id to the server
 * through the first group member's network view. While the window is open, weapon and equipment
 * input on the player is blocked. Cached player references are refreshed on each
 * UIRefreshPlayerCombatPanelEvent.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using uLink;
using Assets.Scripts.Game.Events.Systems;

public class TUUIGroupLeaderTargetMarkingHUD : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Each name is published in Start under a 1-based key, for example IconNames[0] as
    /// GroupTargeMarker.Icon1 with GroupTargeMarker.Numer1 set to "1".
    /// </summary>
    public string[] IconNames = new string[8];

    uLink.NetworkViewID[] playersingroup;

    public TweenAlpha[] alphaTweens = new TweenAlpha[11];

    bool WindowActive = false;
    PlayerControlClient playerControl;
    GameObject localPlayer;
    GroupingUserClient groupingUser;
    TargetCandidate targetedPlayer;

    void Start()
    {
        // After a respawn, the local player and its components are new objects, so the cached
        // references are re-read in OnRespawn.
        EventDispatcher.instance.AddEventListener<UIRefreshPlayerCombatPanelEvent>(this, OnRespawn);
        for (int i = 0; i < IconNames.Length; i++)
        {
            TUUIDataStore.instance.SetValue("GroupTargeMarker.Icon" + (i + 1), IconNames[i]);

            TUUIDataStore.instance.SetValue("GroupTargeMarker.Numer" + (i + 1), (i + 1).ToString());
        }
        localPlayer = PlayerControlClient.localPlayer;
        groupingUser = IGameUI.GetGroupingUser();
        targetedPlayer = IGameUI.GetUITargetInfo();
        playerControl = IGameUI.GetPlayerControlComponent();
    }

    private void OnRespawn(UIRefreshPlayerCombatPanelEvent evt)
    {
        localPlayer = PlayerControlClient.localPlayer;
        playerControl = IGameUI.GetPlayerControlComponent();
        groupingUser = IGameUI.GetGroupingUser();
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<UIRefreshPlayerCombatPanelEvent>(OnRespawn);
    }

    /// <summary>
    /// Plays every tween forward to show the window, or backward to hide it.
    /// </summary>
    void TweenAlphas(bool forward)
    {
        for (int i = 0; i < alphaTweens.Length; i++)
        {
            alphaTweens[i].Play(forward);
        }
    }

    void Update()
    {
        if (groupingUser != null && localPlayer!= null)
        {
            // Rebuilt every frame with one slot per member, including members whose GameObject is
            // null. The loop below fills only non-null members, so trailing slots stay at their
            // default value.
            playersingroup = new uLink.NetworkViewID[groupingUser.Members.Count()];
            // Only the leader can toggle the window; each Q press flips its state.
            if (Input.GetKeyDown(KeyCode.Q) && groupingUser.IsLeader)
            {

                if (!WindowActive)
                {
                    TweenAlphas(true);
                    WindowActive = true;
                    playerControl.m_BlockWeaponEquipmentInput = true;
                }
                else
                {
                    TweenAlphas(false);
                    WindowActive = false;
                    playerControl.m_BlockWeaponEquipmentInput = false;
                }

            }

            if (WindowActive)
            {
                // The key checks are independent, so if several number keys go down in the same
                // frame, the one checked last wins. Key 0 closes the window without selecting
                // anything.
                string selectedTarget = string.Empty;

                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    selectedTarget = IconNames[0];
                }

                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    selectedTarget = IconNames[1];
                }

                if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    selectedTarget = IconNames[2];
                }

                if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    selectedTarget = IconNames[3];
                }

                if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    selectedTarget = IconNames[4];
                }

                if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    selectedTarget = IconNames[5];
                }

                if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    selectedTarget = IconNames[6];
                    playerControl.m_BlockScannerInput = true;
                }

                if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    selectedTarget = IconNames[7];
                }

                if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    selectedTarget = "Remove";
                }

                if (Input.GetKeyDown(KeyCode.Alpha0))
                {
                    TweenAlphas(false);
                    WindowActive = false;
                    playerControl.m_BlockWeaponEquipmentInput = false;
                }

                targetedPlayer = IGameUI.GetUITargetInfo();
                // The target info is re-read each frame. Nothing is sent unless a key was chosen
                // and there is a targeted object.
                if (selectedTarget != string.Empty && targetedPlayer.m_Object != null)
                {

                    // A target without a NetworkUserProxyState ends this Update early, leaving the
                    // window open.
                    if (!GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(targetedPlayer.m_Object, true))
                    {
                        return;
                    }

                    NetworkUserProxyState targetedPlayerProxy =
                        GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(targetedPlayer.m_Object, true);
                    Faction localPlayerFaction = IGameUI.GetFactionClient();

                    // For each group member, if they are a proxy player, add their netview id to the array
                    int i = 0;
                    // Members with a null GameObject are skipped, and i counts only the members
                    // that are added.
                    foreach (KeyValuePair<GroupMemberInfo, GameObject> playerobject in groupingUser.Members.Where(a => a.Value != null))
                    {
                        // If they arent the client player, add their proxy id
                        if (playerobject.Value != localPlayer)
                        {
                            playersingroup[i] = GameObjectExtensions
                                .GetComponentInParents<NetworkUserProxyState>(playerobject.Value, true).networkView.viewID;
                        }
                        // if the are the client player, add their idea
                        else
                        {
                            playersingroup[i] = GameObjectExtensions
                                .GetComponentInParents<NetworkUserClientState>(playerobject.Value, true).networkView.viewID;
                        }
                        i = i + 1;
                    }

                    // if the player is an enemy send out the packet
                    if (targetedPlayerProxy.Character.faction != localPlayerFaction && targetedPlayerProxy.Character.faction != Faction.UNKNOWN && groupingUser.Members.Any())
                    {
                        var leaderUser = uLink.NetworkView.Get(groupingUser.Members.First().Value);

                        var enemyPlayerViewID = GameObjectExtensions.GetComponentInParents<NetworkUserProxyState>(targetedPlayer.m_Object, true).networkView.viewID;

                        leaderUser.RPC("SentGroupingLeaderTargetMark", uLink.RPCMode.Server, selectedTarget, playersingroup, enemyPlayerViewID);
                    }

                    // The window closes after any valid selection, including one on an ally where
                    // no RPC was sent.
                    TweenAlphas(false);
                    WindowActive = false;
                    playerControl.m_BlockWeaponEquipmentInput = false;
                }

                // Leaving or losing the group while the window is open closes it and unblocks
                // input.
                if(!groupingUser.Members.Any())
                {
                    TweenAlphas(false);
                    WindowActive = false;
                    playerControl.m_BlockWeaponEquipmentInput = false;
                }
            }
        }
    }
}
