/*
 * Fills the death screen from the last death record and counts down to the hangar. InternalStart
 * sorts the killer into player, NPC or turret, plays its kill audio, and writes name, portrait,
 * kill counts, the killer's health and shields, and the weapon or equipment used into
 * TUUIDataStore keys. InternalUpdate counts toward DeathScreenCloseDelay and then opens the hangar
 * by itself. The respawn and hangar paths each block the other, and both close this scene and
 * UIPOSConfirmation.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class UIDeathScreen : TUUIBaseScene
{
    public Color YourKillsColour;
    public Color EnemyKillsColour;

    public float DeathScreenCloseDelay;

    private BotData botDataComponent;
    private BotData receiverBotDataComponent;

    /// <summary>
    /// Seconds since the screen started, reset in InternalStart and compared against
    /// DeathScreenCloseDelay.
    /// </summary>
    private float HangerTimer;
    /// <summary>
    /// Respawn sets blockHangar and the hangar sets blockRespawn, so only the first choice takes
    /// effect.
    /// </summary>
    private bool blockRespawn = false;
    private bool blockHangar = false;

    public UIDeathScreen()
    {
    }

    protected override void InternalStart()
    {
        HangerTimer = 0f;
       
        HealthComponent healthComponent = IGameUI.GetHealthComponent();

        // On a missing kill record or killer the method returns early, leaving TUUIDataStore values and bot
        // data from before; receiverBotDataComponent stays null, so respawn is refused.
        var kill_info = healthComponent.lastDeath;
        if (kill_info == null) 
        {
            Logging.Logger.Error(UILog.UI_SCENES, "No damageinfo found");
            return;
        }
        

        // The receiver's bot data is what OnRespawnClick redeploys.
        GameObject receiver = kill_info.m_Receiver;
        GameObject dealer = kill_info.m_Dealer;

        if (!dealer) 
        {
            Logging.Logger.Error(UILog.UI_SCENES, "No killer found");
            return;
        }

        if (receiver)
        {
            PlayerControl receiverPlayerControl = receiver.GetComponentInChildren<PlayerControl>();
            if (receiverPlayerControl)
            {
                receiverBotDataComponent = receiverPlayerControl.GetBotData();
            }
        }

        string npc_portrait_name = string.Empty;
        // A PlayerControl on the killer marks a player kill; otherwise it is handled as an NPC,
        // with a turret tried last.
        PlayerControl playerControl = dealer.GetComponentInChildren<PlayerControl>();
        if (playerControl)
        {
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.ShowNPCKill", false);
            botDataComponent = playerControl.GetBotData();
            if (botDataComponent)
            {
                // Kill music and radio play only when the killer's bot data was found.
                AudioManager.PostEvent(botDataComponent.m_KillStingMusic, dealer);

                BotRadio.PlayMessage(BotRadio.Message.DeathScreen, dealer);
            }
        }
        else
        {
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.ShowNPCKill", true);
            NPCClient npc_client = dealer.GetComponentInChildren<NPCClient>();
            if (npc_client)
            {
                npc_portrait_name = npc_client.portrait;
                AudioManager.PostEvent(npc_client.AudioParams.m_KillStingMusic, dealer);
                AudioManager.PostEvent(npc_client.AudioParams.m_KillStingVO, dealer);
            }
            else
            {
                //Play Killed by Turret if no npcClient on object (e.g. turret object has no provider id).
                Turret turretObject = dealer.GetComponentInChildren<Turret>();

                if (turretObject)
                {
                    AudioManager.PostEvent(turretObject.m_KillStingMusic, dealer);
                    AudioManager.PostEvent(turretObject.m_KillStingVO, dealer);
                }
            }
        }

        // A display name provider on the killer or a parent marks a player and gives its plain
        // name; otherwise an NPCDisplayName child supplies a localized one.
        string killer_name = string.Empty;
        DisplayNameProviderClient componentInParents = dealer.GetComponentInParents<DisplayNameProviderClient>(true);
        if (componentInParents)
        {
            killer_name = componentInParents.displayName.DisplayNamePlain;
            // The NetworkPlayerInstancer is looked up on the dealer or its parents, like the
            // display name provider.
            NetworkPlayerInstancer networkPlayerInstancer = dealer.GetComponentInParents<NetworkPlayerInstancer>(true);
            if (networkPlayerInstancer)
            {
                string current = networkPlayerInstancer.m_CurrentBotRef;
                TUUIDataStore.instance.SetValue<string>("DeathScreen.KillerPortrait", current);
                TUUIDataStore.instance.SetValue<string>("DeathScreen.BotName", BotData.GetBotName(current));
            }
        }
        else
        {
            NPCDisplayName componentInChildNPC = dealer.GetComponentInChildren<NPCDisplayName>();
            if (componentInChildNPC)
            {
                killer_name = TextManager.Text(componentInChildNPC.displayName);
                // The display name's text id is used as portrait name only when the NPCClient gave
                // none.
                if (npc_portrait_name.IsNullOrWhiteSpace())
                {
                    npc_portrait_name = componentInChildNPC.displayName.ToString();
                    if (!npc_portrait_name.IsNullOrWhiteSpace())
                    {
                        // Turret portraits follow the local faction: DECEPTICON gives
                        // NPCTurretNameD, any other faction NPCTurretNameA.
                        if (npc_portrait_name == "NPCTurretName")
                        {
                            if (IGameUI.GetFactionClient() == Faction.DECEPTICON)
                            {
                                //If Driller, Append D
                                npc_portrait_name += "D";
                            }
                            else
                            {
                                //If Android, Append A
                                npc_portrait_name += "A";
                            }
                        }
                    }
                    else
                    {
                        //Default icon for environmental deaths.
                        npc_portrait_name = "HUD_Icon_KillingBlow";
                    }
                }
            }
            // The NPC branch always writes the portrait, empty when neither an NPCClient portrait
            // nor a name was found; the player branch writes it only when the instancer exists.
            TUUIDataStore.instance.SetValue<string>("DeathScreen.KillerPortrait", npc_portrait_name);
        }
        TUUIDataStore.instance.SetValue<string>("DeathScreen.KillerName", killer_name);
        
        // The counter is bumped for this death before being read, so the shown deaths against this
        // killer include this one.
        NetworkKilledPlayerCount networkKilledPlayerCount = dealer.GetComponentInParents<NetworkKilledPlayerCount>(true); 
        if (networkKilledPlayerCount != null)
        {
            networkKilledPlayerCount.IncrementDeathsFromPlayer();
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.LifeDeathCounterBool", true);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.YourKills", networkKilledPlayerCount.GetTimesKilled().ToString());
            TUUIDataStore.instance.SetValue<string>("DeathScreen.YourDeaths", networkKilledPlayerCount.GetDeathsFromPlayer().ToString());
            TUUIDataStore.instance.SetValue<Color>("DeathScreen.YourKillsColour", YourKillsColour);
            TUUIDataStore.instance.SetValue<Color>("DeathScreen.YourDeathsColour", EnemyKillsColour);

        }
        else 
        {
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.LifeDeathCounterBool", false);
        }     

        // Killer's HP and SP Bars
        TUUIDeathScreenEnemyHealthShieldBar enemyBars = gameObject.GetComponentInChildren<TUUIDeathScreenEnemyHealthShieldBar>();
        // Bars use the health and shield values from the death record.
        enemyBars.SetHealthShields(kill_info.m_Health, kill_info.m_Shields, kill_info.m_MaxHealth, kill_info.m_MaxShields);

        // Example: 250 of 1000 gives 25%; a zero maximum gives 0%.
        TUUIDataStore.instance.SetValue<string>("DeathScreen.HealthPercent", ReturnHealthShieldPercent(kill_info.m_Health, kill_info.m_MaxHealth));
        TUUIDataStore.instance.SetValue<string>("DeathScreen.ShieldsPercent", ReturnHealthShieldPercent(kill_info.m_Shields, kill_info.m_MaxShields));
        
        // The weapon branch also needs the kill counter, so a weapon kill by a killer without one
        // falls through to the equipment or empty case.
        if (kill_info.m_Weapon != null && networkKilledPlayerCount != null)
        {
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.WeaponActive", true);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponUsed", TextManager.Text(TextID.UIDeathWeaponUsedLabel));
            ActivateWeaponOrEquipmentIcon("Weapon");
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponPortrait", kill_info.m_Weapon.m_Icon);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponName", Lang.Localize("BotCombatData" + kill_info.m_Weapon.name + "WeaponName"));
            // botDataComponent is null when the killer has no bot data, and the slot is then left
            // empty.
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponSlot", botDataComponent ? ReturnWeaponSlotString(botDataComponent, kill_info.m_Weapon.name) : string.Empty);
        }
        else if (kill_info.m_ModuleUid > 0)
        {
            // A positive module uid means equipment dealt the blow; its icon and buff name fill
            // the same fields, with no slot.
            ModuleData module = ModuleManager.GetModule(kill_info.m_ModuleUid);
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.WeaponActive", true);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponUsed", TextManager.Text(TextID.UIDeathEquipmentUsedLabel));
            ActivateWeaponOrEquipmentIcon("Equipment");
            TUUIDataStore.instance.SetValue<string>("DeathScreen.EquipmentPortrait", module.m_DeathScreenIcon);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponName", TextManager.Text(module.m_BuffName));
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponSlot", string.Empty);            
        }
        else
        {
            // Nothing identified: every weapon and equipment key is cleared so values from an
            // earlier death do not linger.
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.WeaponActive", false);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponUsed", string.Empty);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponPortrait", string.Empty);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.EquipmentPortrait", string.Empty);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponName", string.Empty);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponSlot", string.Empty);
        }
    }

    protected override void InternalUpdate()
    {
        // Example with a delay of 10: after 2.6 seconds the bar value is 0.1 × 7.4 = 0.74 and the
        // label shows Mathf.Round(7.4) = 7.
        if (HangerTimer < DeathScreenCloseDelay)
        {
            HangerTimer += Time.deltaTime;
            float _timerFloatValue = (1f / DeathScreenCloseDelay) * (DeathScreenCloseDelay - HangerTimer);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.HangerTimerString", (Mathf.Round(DeathScreenCloseDelay - HangerTimer)).ToString());
            TUUIDataStore.instance.SetValue<float>("DeathScreen.HangerTimerFloat", _timerFloatValue);
        }
        else if (!blockHangar)
        {
            // Reached once the delay has passed and no respawn was chosen.
            blockRespawn = true;
            InputManager.LockCursor(gameObject);
            IGameUI.OpenHangar();
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIDeathScreen", false), true);
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPOSConfirmation", false), true);
        }
    }

    private string ReturnHealthShieldPercent(float value, float maxValue)
    {
        if (maxValue == 0f) return "0%"; 
        else return Mathf.RoundToInt((value / maxValue) * 100f) + "%";        
    }
    
    /// <summary>
    /// Returns the weapon's 1-based position in the bot's list after ".0": the second weapon gives
    /// .02, a name not in the list gives the list length, an empty list .00.
    /// </summary>
    private string ReturnWeaponSlotString(BotData botData, string weaponName)
    {
        int numberOut = 0;
        
        foreach (WeaponData weapon in botData.m_WeaponData)
        {
            numberOut++;
            
            if (weapon.name == weaponName)
            {                
                break;                
            } 
        }
        
        return ".0" + numberOut;
    }
        
    /// <summary>
    /// Any command other than Equipment selects the weapon icon; the hidden icon's portrait is
    /// cleared.
    /// </summary>
    private void ActivateWeaponOrEquipmentIcon(string command) 
    {
        if (command == "Equipment") 
        {
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.WeaponIconActive", false);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.WeaponPortrait", string.Empty);
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.EquipmentIconActive", true);
        }
        else 
        {
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.EquipmentIconActive", false);
            TUUIDataStore.instance.SetValue<string>("DeathScreen.EquipmentPortrait", string.Empty);
            TUUIDataStore.instance.SetValue<bool>("DeathScreen.WeaponIconActive", true);
        } 
    }

    /// <summary>
    /// Ignored once the hangar path began or without the receiver's bot data. The deploy message,
    /// with the receiver's NumericName and an immediate non-vehicle respawn, is dispatched before
    /// the local user checks, so a later failure returns after it was sent; the Hangar game mode
    /// only logs an error and does not stop it.
    /// </summary>
    private void OnRespawnClick()
    {

        if (blockRespawn)
        {
            return;
        }

        if (!receiverBotDataComponent)
        {
            Debug.LogError("UIDeathScreen.OnRespawnClick: Trying to respawn from the death screen, but receiverBotDataComponent is null");
            return;
        }

        UILocalUserBotDeployMessage localUserBotDeployMessage = new UILocalUserBotDeployMessage();
        localUserBotDeployMessage.BotBuildName = receiverBotDataComponent.NumericName;
        localUserBotDeployMessage.VehicleMode = false;
        localUserBotDeployMessage.RespawnNow = true;
        EventDispatcher.instance.DispatchEvent(localUserBotDeployMessage, true);

        IGameMode currentGameMode = GameModeManager.Get().GameMode;
        if (currentGameMode != null && currentGameMode.GameModeId == WelreLia.GameModeId.Hangar)
        {
            Logging.Logger.Error(UILog.COMPONENTS, "UIDeathScreen.OnRespawnClick calling DispatchEvent with TUUIEvent_DeployBot when GameModeId is Hangar, this is very bad and should not happen.  Use call stack to fix this.");
        }

        GameObject localUser = IGameUI.GetLocalUser();
        if (!localUser)
        {
            Debug.LogError("UIDeathScreen.OnRespawnClick: Trying to respawn from the death screen, but localUser is null");
            return;
        }
        UserTransferClient userTransferClientComponent = localUser.GetComponent<UserTransferClient>();
        if (!userTransferClientComponent)
        {
            Debug.LogError("UIDeathScreen.OnRespawnClick: Trying to respawn from the death screen, but userTransferClientComponent is null");
            return;
        }

        // Only after deploying ends are both scenes closed, all input locks cleared and the hangar
        // path blocked.
        userTransferClientComponent.EndDeploying();

        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIDeathScreen", false), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPOSConfirmation", false), true);
        InputManager.ClearAllLocks();

        blockHangar = true;
    }

    /// <summary>
    /// Ignored once respawn was requested; otherwise the same steps as the timer expiry in
    /// InternalUpdate, in a different order.
    /// </summary>
    private void OnHangarClick()
    {
        if (blockHangar)
        {
            return;
        }       
        InputManager.LockCursor(gameObject);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIDeathScreen", false), true);
        EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene("UIPOSConfirmation", false), true);
        IGameUI.OpenHangar();
        blockRespawn = true;
    }
    /// <summary>
    /// Posts two audio events whenever the scene is destroyed, however it was closed.
    /// </summary>
    protected override void InternalOnDestroy()
    {
        AudioManager.PostEvent("DSP/BitCrusher/DeathDeactivate", gameObject);
        AudioManager.PostEvent("DSP/FilterLowpass/Health75Up", gameObject);
    }
}
