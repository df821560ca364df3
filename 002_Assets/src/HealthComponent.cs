/*
 * Keeps a networked unit's health and shields on each client, applies the values that server RPCs
 * push, and turns them into visual, audio and HUD feedback. Start runs _Start, which on a client
 * asks the server to resend values and works out whether this is the local player's own unit. It
 * then runs uLink_OnNetworkInstantiate, which fills health and shields from a stat interface.
 * Damage RPCs queue a hit effect that _Update plays once and then clears, and health RPCs pick
 * threshold effects and send help requests. Attacker-side RPCs send hitmarks to the victim's
 * ProxyHUDComponent, and death broadcasts OnDeath. Writes through the m_Health setter also
 * re-check the disabled threshold.
 */
using Fabric;
using System;
using UnityEngine;
using TextCatalogue = TextLookup;
using Assets.Scripts.Game.Events.Systems;

public class HealthComponent : uLink.MonoBehaviour
{
    /// <summary>
    /// One threshold-driven damage effect entry. UpdateHealth picks at most one of these at a time,
    /// based on the current health percentage and whether health went up or down.
    /// </summary>
    [Serializable]
    public class HealthFX
    {
        /// <summary>
        /// The direction of health change that an entry responds to. UpdateHealth compares this
        /// with the direction of the latest update.
        /// </summary>
        public enum ActivateOn
        {
            HealthDecrease,
            HealthIncrease
        }

        /// <summary>
        /// A sound event name plus parameters, posted with SetDSPParameter when the owning entry
        /// becomes active on the local client.
        /// </summary>
        [Serializable]
        public class DSPData
        {
            [FMODAsset("", false)]
            public string m_EventName;

            public DSPParameterData m_DSPParameterData = new Fabric.DSPParameterData();
        }

        /// <summary>
        /// A percentage of max health (0 to 100). The entry matches when the current percentage is
        /// at or below this value.
        /// </summary>
        public float m_HealthPercentageForActivation;

        public HealthComponent.HealthFX.ActivateOn m_ActivateOn;

        public GameObject m_Vfx;

        public string m_Audio;

        public HealthComponent.HealthFX.DSPData[] m_DSPEvent;

        [FMODAsset("", false)]
        public string m_DSPAudio;

        public float m_BotEmissive = 1f;
    }

    /// <summary>
    /// Signature for m_DeathEvent listeners. OnRemoteDeath raises it with this object as the victim
    /// and the killer object.
    /// </summary>
    public delegate void DeathListener(DeathEventInfo info);

    /// <summary>
    /// Hit effect prefabs. The non-Vehicle ones are used while the player control reports robot
    /// form, and the Vehicle ones are used otherwise. The bot data can override either set per
    /// damage type.
    /// </summary>
    public GameObject m_PlasmaHitEffectPrefab;

    public GameObject m_PhysicalHitEffectPrefab;

    public GameObject m_ElectricalHitEffectPrefab;

    public GameObject m_VehiclePlasmaHitEffectPrefab;

    public GameObject m_VehiclePhysicalHitEffectPrefab;

    public GameObject m_VehicleElectricalHitEffectPrefab;

    private GUIText m_HealthGUI;

    private GUIText m_ShieldGUI;

    /// <summary>
    /// Seconds since the last under-attack notification. _Start seeds it with the cooldown so the
    /// first attack can report at once.
    /// </summary>
    private float m_timeSinceAttackMessage;

    /// <summary>
    /// The VisualEffect started for the active HealthFX entry, kept so it can be stopped when the
    /// entry changes or the object goes away.
    /// </summary>
    private VisualEffect m_CurrentHealthVE;

    /// <summary>
    /// Health percentage at or below which the local client sends a help radio message, subject to
    /// the cooldown timer.
    /// </summary>
    public float m_RequestHealHealthPercentStart;

    /// <summary>
    /// Health percentage that, once reached on a health increase, shortens a long remaining
    /// cooldown down to the minimum length.
    /// </summary>
    public float m_RequestHealHealthPercentReset;

    public float m_RequestHealCooldownMaxLength;

    public float m_RequestHealCooldownMinLength;

    /// <summary>
    /// Counts down in _Update. A new help request is allowed only once it reaches zero or below.
    /// </summary>
    private float m_RequestHealCooldownTimer;

    public TextID m_textIDPrefix;

    public bool recharging;

    /// <summary>
    /// Filled by OnRemoteDeath before OnDeath is broadcast, including the early return when the
    /// killer can't be found.
    /// </summary>
    public HealthAdjustInfo lastDeath;

    /// <summary>
    /// True only on a client, and only when this component is the one found under the owning
    /// network user's object.
    /// </summary>
    private bool m_IsLocalClient;

    /// <summary>
    /// Used for form checks (robot or transforming) and bot data overrides. It can be null, and
    /// every use checks it.
    /// </summary>
    private PlayerInterface m_PlayerInterface;

    private PlayerControlProxy m_PlayerControlProxy;

    /// <summary>
    /// Set only by the SetCriticalHealth RPC. Nothing in this class works it out from the health
    /// value.
    /// </summary>
    private bool m_IsCriticalHealth;

    /// <summary>
    /// The hit effect type waiting for the next _Update. DamageType.All means nothing is pending.
    /// </summary>
    private ModuleEffect.DamageType m_HitEffectDamageType;

    /// <summary>
    /// Lockout in seconds after a hit effect is queued. While it is above zero, OnRemoteDamage
    /// queues no new type.
    /// </summary>
    private float m_HitEffectTime;

    public GameObject m_ShieldDepletedVFX;

    [FMODAsset("", false)]
    public string m_ShieldDepletedAudio;

    public HealthComponent.HealthFX[] m_HealthFX;

    /// <summary>
    /// Index into m_HealthFX of the active entry, or -1 when no threshold effect is running.
    /// </summary>
    private int m_CurrentHealthFXIndex = -1;

    /// <summary>
    /// Spawn time used by the modifier-change methods for their 5-second refill window.
    /// </summary>
    private float m_LastSpawnTime;

    [EncodedObjectiveID]
    public int m_OnDeathObjective;

    /// <summary>
    /// When set, the next _Update broadcasts one OnDeath with this object as both parties and then
    /// clears the flag.
    /// </summary>
    public bool m_KillMeNow;

    /// <summary>
    /// Kept in step with health by the m_Health setter. OnDisabled or OnEnabled is sent only when
    /// the value flips.
    /// </summary>
    public bool m_isDisabled;

    private SimpleBotStatInterface m_SimpleBotStatInterface;

    private InCombatComponent m_InCombatComponent;

    private ModuleController m_ModuleController;

    /// <summary>
    /// Set false by OnRemoteDeath. OnEnable, OnRemoteReset and OnRespawn set it back to true.
    /// </summary>
    private bool m_IsAlive = true;

    public bool m_shouldReportBeingAttacked;

    public bool m_DisableKillingBlows;

    [FMODAsset("", false)]
    public string m_onAttackedSoundEffect = string.Empty;

    [FMODAsset("", false)]
    public string m_onDeathSoundEffect = string.Empty;

    public float m_MaxHealth = 100f;

    public float m_MaxShields = 100f;

    /// <summary>
    /// Backing field of m_Health. Direct writes skip the disabled-threshold check and its messages.
    /// </summary>
    public float _Health = 100f;

    public float m_Shields = 100f;

    /// <summary>
    /// Percentage threshold for the disabled state. With the default of -1, the flag stays false
    /// for any health percentage of -1 or more.
    /// </summary>
    public float m_disabledOnHealthPercent = -1f;

    public float m_attackMessageCooldown = 30f;

    /// <summary>
    /// Seconds that regen effects stay visible after a health increase. m_healthShowingTimeLeft
    /// counts this down, and a negative value means hidden.
    /// </summary>
    private float m_healthShowingTime = 10f;

    private float m_healthShowingTimeLeft = -1f;

    /// <summary>
    /// Health floor for HealthChange when positive. Zero means no floor beyond the
    /// lethal/non-lethal rule.
    /// </summary>
    private int m_minHealthCap;

    public GameObject[] m_regenEffects;

    public bool m_Invincible;

    public bool m_NotHealable;

    public event HealthComponent.DeathListener m_DeathEvent;

    /// <summary>
    /// Re-enabling the object counts it as alive again, whatever the last death RPC said.
    /// </summary>
    private void OnEnable()
    {
        this.m_IsAlive = true;
    }

    /// <summary>
    /// Stops the active threshold effect's looping VFX and audio so they don't outlive the
    /// component.
    /// </summary>
    private void OnDisable()
    {
        this.StopDamageVFX();
    }

    private void OnDestroy()
    {
        this.StopDamageVFX();
    }

    /// <summary>
    /// Also needs to run before uLink_OnNetworkInstantiate, which Start calls right after this.
    /// </summary>
    public void _Start()
    {
        this.m_timeSinceAttackMessage = this.m_attackMessageCooldown;
        // A client may have missed earlier value RPCs, so it asks the server once to resend them.
        if (uLink.Network.isClient)
        {
            uLink.NetworkView networkView = uLink.NetworkView.Get(this);
            if (networkView != null)
            {
                networkView.RPC("ResendValues", uLink.RPCMode.Server, new object[0]);
            }
            // This is the local player's unit only if the HealthComponent under the owner network
            // user's object is this very instance.
            HealthComponent x = null;
            if (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser != null)
            {
                x = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.gameObject.GetComponentInChildren<HealthComponent>();
            }
            if (x == this)
            {
                this.m_IsLocalClient = true;
            }
        }
        this.m_PlayerInterface = base.GetComponentInChildren<PlayerInterface>();
        // The control proxy is fetched only for units that are not local. So the cloak check in
        // _Update never hides hit effects on the player's own unit.
        if (!this.m_IsLocalClient)
        {
            this.m_PlayerControlProxy = base.GetComponentInChildren<PlayerControlProxy>();
        }
        this.m_RequestHealCooldownTimer = 0f;
    }

    /// <summary>
    /// Per-frame work: the debug kill, the text GUIs, the regen effect timer, the heal request
    /// cooldown, and playing at most one queued hit effect.
    /// </summary>
    public void _Update()
    {
        if (this.m_KillMeNow)
        {
            this.m_KillMeNow = false;
            // A placeholder info with zero stats, Physical damage and this object as both sides,
            // since no real killer exists here.
            HealthAdjustInfo healthData = new HealthAdjustInfo(0f, 0f, 0f, 0f, 1f, 1f, ModuleEffect.DamageType.Physical, 1f, false, base.gameObject.transform.position, base.gameObject, base.gameObject, null, 0, false, true, false, false, false, false, false, false, false, false, false);
            base.BroadcastMessage("OnDeath", healthData, SendMessageOptions.DontRequireReceiver);
        }
        this.m_timeSinceAttackMessage += Time.deltaTime;
        if (this.m_HealthGUI)
        {
            this.m_HealthGUI.text = "Health: " + this.Health;
        }
        if (this.m_ShieldGUI)
        {
            this.m_ShieldGUI.text = "Shield: " + this.Shields;
        }
        // Being in combat or at full health cancels the regen display at once. Otherwise the timer
        // that UpdateHealth set runs out.
        InCombatComponent componentInParents = GameObjectExtensions.GetComponentInParents<InCombatComponent>(base.gameObject, true);
        if (componentInParents && componentInParents.InCombat)
        {
            this.m_healthShowingTimeLeft = -1f;
        }
        if (this.GetNormalisedHealthValue() >= 1f)
        {
            this.m_healthShowingTimeLeft = -1f;
        }
        // Once the timer is negative, the regen effects are turned off every frame. The decrement
        // below keeps it negative.
        if (this.m_healthShowingTimeLeft < 0f)
        {
            foreach (GameObject gameObject in this.m_regenEffects)
            {
                gameObject.SetActive(false);
            }
        }
        this.m_healthShowingTimeLeft -= Time.deltaTime;
        if (this.m_RequestHealCooldownTimer > 0f)
        {
            this.m_RequestHealCooldownTimer -= Time.deltaTime;
        }
        if (this.m_HitEffectTime > 0f)
        {
            this.m_HitEffectTime -= Time.deltaTime;
        }
        // A queued hit effect is handled at most once per frame. It is suppressed while cloaked or
        // transforming.
        if (this.m_HitEffectDamageType != ModuleEffect.DamageType.All)
        {
            bool flag = true;
            bool flag2 = false;
            if (this.m_PlayerControlProxy && this.m_PlayerControlProxy.IsCloaked())
            {
                flag = false;
            }
            if (this.m_PlayerInterface && this.m_PlayerInterface.GetPlayerControl())
            {
                flag2 = this.m_PlayerInterface.GetPlayerControl().IsTransforming();
            }
            if (flag && !flag2)
            {
                switch (this.m_HitEffectDamageType)
                {
                    case ModuleEffect.DamageType.Electrical:
                        {
                            GameObject gameObject2 = this.m_ElectricalHitEffectPrefab;
                            // Example: an electrical hit on a unit in robot form plays the bot
                            // data's electrical prefab if set, or else
                            // m_ElectricalHitEffectPrefab. In any other form it plays the vehicle
                            // variant, with the same override rule.
                            if (this.m_PlayerInterface && this.m_PlayerInterface.GetPlayerControl() && this.m_PlayerInterface.GetPlayerControl().IsRobot())
                            {
                                if (this.m_PlayerInterface && this.m_PlayerInterface.GetBotData() && this.m_PlayerInterface.GetBotData().m_ElectricalHitEffectPrefab)
                                {
                                    gameObject2 = this.m_PlayerInterface.GetBotData().m_ElectricalHitEffectPrefab;
                                }
                            }
                            else
                            {
                                gameObject2 = this.m_VehicleElectricalHitEffectPrefab;
                                if (this.m_PlayerInterface && this.m_PlayerInterface.GetBotData() && this.m_PlayerInterface.GetBotData().m_VehicleElectricalHitEffectPrefab)
                                {
                                    gameObject2 = this.m_PlayerInterface.GetBotData().m_VehicleElectricalHitEffectPrefab;
                                }
                            }
                            if (gameObject2)
                            {
                                VisualEffect.Play(gameObject2, base.gameObject, null, 0u, 1f, null);
                            }
                            break;
                        }
                    case ModuleEffect.DamageType.Physical:
                        {
                            GameObject gameObject2 = this.m_PhysicalHitEffectPrefab;
                            if (this.m_PlayerInterface && this.m_PlayerInterface.GetPlayerControl() && this.m_PlayerInterface.GetPlayerControl().IsRobot())
                            {
                                if (this.m_PlayerInterface && this.m_PlayerInterface.GetBotData() && this.m_PlayerInterface.GetBotData().m_PhysicalHitEffectPrefab)
                                {
                                    gameObject2 = this.m_PlayerInterface.GetBotData().m_PhysicalHitEffectPrefab;
                                }
                            }
                            else
                            {
                                gameObject2 = this.m_VehiclePhysicalHitEffectPrefab;
                                if (this.m_PlayerInterface && this.m_PlayerInterface.GetBotData() && this.m_PlayerInterface.GetBotData().m_VehiclePhysicalHitEffectPrefab)
                                {
                                    gameObject2 = this.m_PlayerInterface.GetBotData().m_VehiclePhysicalHitEffectPrefab;
                                }
                            }
                            if (gameObject2)
                            {
                                VisualEffect.Play(gameObject2, base.gameObject, null, 0u, 1f, null);
                            }
                            break;
                        }
                    case ModuleEffect.DamageType.Plasma:
                        {
                            GameObject gameObject2 = this.m_PlasmaHitEffectPrefab;
                            if (this.m_PlayerInterface && this.m_PlayerInterface.GetPlayerControl() && this.m_PlayerInterface.GetPlayerControl().IsRobot())
                            {
                                if (this.m_PlayerInterface && this.m_PlayerInterface.GetBotData() && this.m_PlayerInterface.GetBotData().m_PlasmaHitEffectPrefab)
                                {
                                    gameObject2 = this.m_PlayerInterface.GetBotData().m_PlasmaHitEffectPrefab;
                                }
                            }
                            else
                            {
                                gameObject2 = this.m_VehiclePlasmaHitEffectPrefab;
                                if (this.m_PlayerInterface && this.m_PlayerInterface.GetBotData() && this.m_PlayerInterface.GetBotData().m_VehiclePlasmaHitEffectPrefab)
                                {
                                    gameObject2 = this.m_PlayerInterface.GetBotData().m_VehiclePlasmaHitEffectPrefab;
                                }
                            }
                            if (gameObject2)
                            {
                                VisualEffect.Play(gameObject2, base.gameObject, null, 0u, 1f, null);
                            }
                            break;
                        }
                }
            }
            // Cleared even when the effect was suppressed, so hits taken while cloaked or
            // transforming are dropped, not delayed.
            this.m_HitEffectDamageType = ModuleEffect.DamageType.All;
        }
    }

    public bool IsCriticalHealth()
    {
        return this.m_IsCriticalHealth;
    }

    /// <summary>
    /// Pushed by the server. IsCriticalHealth just reports the last value received.
    /// </summary>
    [RPC]
    private void SetCriticalHealth(bool isCritical)
    {
        this.m_IsCriticalHealth = isCritical;
    }

    /// <summary>
    /// Runs on each client for a damage event. The first part applies to any client, and the part
    /// after the early return applies only where the local owner dealt the damage.
    /// </summary>
    [RPC]
    public void OnRemoteDamage(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID, ModuleEffect.DamageType damageType, float healthDamage, float shieldDamage, bool isStrafe, float absorbed, bool isImmune)
    {
        uLink.NetworkView networkView = (attackerRpcID != uLink.NetworkViewID.unassigned) ? uLink.NetworkView.Find(attackerRpcID) : null;
        uLink.NetworkView networkView2 = (victimRpcID != uLink.NetworkViewID.unassigned) ? uLink.NetworkView.Find(victimRpcID) : null;
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        // An under-attack notice needs a known attacker, the report flag, and an expired cooldown.
        // It is shown only when this object belongs to the local player's faction.
        if (networkView != null && this.m_shouldReportBeingAttacked && this.m_timeSinceAttackMessage > this.m_attackMessageCooldown)
        {
            this.m_timeSinceAttackMessage = 0f;
            Faction faction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true);
            if (faction == FactionProvider.GetFaction(base.gameObject, true))
            {
                MOBAObjectComponent component = base.gameObject.GetComponent<MOBAObjectComponent>();
                string text = (component) ? component.MOBAName : null;
                text = (text != null) ? text : base.gameObject.ToString();
                string text2 = (faction != Faction.AUTOBOT) ? "Decepticon" : "Autobot";
                // The text key is prefix + faction segment + object name + "UnderAttack", looked
                // up twice with two different suffixes. The object name falls back to the
                // GameObject's string form.
                string text3 = this.m_textIDPrefix.ToString() + text2 + text + "UnderAttack";
                IGameUI.PrimaryNotification(TextCatalogue.Lookup(text3 + "AB", true), TextCatalogue.Lookup(text3 + "DC", true), 3, null, null, null, TUUINotification.PriorityLevel.Low);
            }
        }
        // The first hit starts a 0.25 s lockout. Later hits inside it queue no effect, so fast
        // fire can't stack hit effects.
        if (this.m_HitEffectDamageType == ModuleEffect.DamageType.All && this.m_HitEffectTime <= 0f)
        {
            this.m_HitEffectDamageType = damageType;
            this.m_HitEffectTime = 0.25f;
        }
        // Self-inflicted damage plays no impact sounds. Health and shield impacts each play only
        // on the local player's own unit.
        if (attackerRpcID != victimRpcID)
        {
            if (healthDamage != 0f && this.m_IsLocalClient)
            {
                AudioManager.PostEvent("GUI/CombatHud/PlayerHealth_Impact", Fabric.ActionType.PlaySound, base.gameObject);
            }
            if (shieldDamage != 0f && this.m_IsLocalClient)
            {
                AudioManager.PostEvent("GUI/CombatHud/PlayerShield_Impact", Fabric.ActionType.PlaySound, base.gameObject);
            }
        }
        // When the local owner is the victim and the attacker object is known, the local player
        // control is told who attacked.
        if (ownerNetworkUser != null && ownerNetworkUser.networkView.viewID.owner == victimRpcID.owner && networkView && networkView.gameObject && this.m_PlayerInterface && this.m_PlayerInterface.m_PlayerControlClient)
        {
            this.m_PlayerInterface.m_PlayerControlClient.OnAttacked(networkView.gameObject);
        }
        // What follows runs only on the attacker's client, and never for hits the local owner
        // takes, including hits on itself.
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != attackerRpcID.owner || ownerNetworkUser.networkView.viewID.owner == victimRpcID.owner)
        {
            return;
        }
        if (networkView2 && networkView2.gameObject)
        {
            ProxyHUDComponent component2 = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
            if (component2)
            {
                component2.SendHitmark(damageType, shieldDamage, healthDamage, isStrafe, absorbed, isImmune, false);
            }
        }
        if (!string.IsNullOrEmpty(this.m_onAttackedSoundEffect))
        {
            AudioManager.PostEvent(this.m_onAttackedSoundEffect, Fabric.ActionType.PlaySound, base.gameObject);
        }
    }

    /// <summary>
    /// Hitmark path for a third client watching the exchange. Only the client that owns the
    /// observer view shows it.
    /// </summary>
    [RPC]
    public void OnRemoteDamageObserver(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID, uLink.NetworkViewID observerRpcID, ModuleEffect.DamageType damageType, float shieldDamage, float healthDamage, bool isStrafe, float absorbed, bool isImmune)
    {
        uLink.NetworkView networkView2 = (victimRpcID != uLink.NetworkViewID.unassigned) ? uLink.NetworkView.Find(victimRpcID) : null;
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser.networkView.viewID.owner != observerRpcID.owner)
        {
            return;
        }
        if (networkView2 && networkView2.gameObject)
        {
            ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
            if (component)
            {
                component.SendHitmark(damageType, healthDamage, shieldDamage, isStrafe, absorbed, isImmune, false);
            }
        }
    }

    /// <summary>
    /// Shows a heal number on the healer's client only. Health and shield healing are added
    /// together, so 30 health plus 20 shields displays as 50.
    /// </summary>
    [RPC]
    public void OnRemoteHeal(uLink.NetworkViewID healerRpcID, uLink.NetworkViewID targetRpcID, float healthHeal, float shieldHeal, bool isCritical, float absorbed)
    {
        uLink.NetworkView networkView = uLink.NetworkView.Find(targetRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != healerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendHeal(healthHeal + shieldHeal, isCritical, absorbed, false);
        }
    }

    /// <summary>
    /// Marks this unit dead. If the killer's view can't be found, it only stores a placeholder
    /// lastDeath and returns without broadcasting OnDeath or raising m_DeathEvent.
    /// </summary>
    [RPC]
    public void OnRemoteDeath(uLink.NetworkViewID killerId, int weaponInfoId, int actionId)
    {
        this.m_IsAlive = false;
        uLink.NetworkView networkView = uLink.NetworkView.Find(killerId);
        GameObject gameObject = (networkView) ? networkView.gameObject : null;
        HealthAdjustInfo healthData;
        if (gameObject == null)
        {
            healthData = new HealthAdjustInfo(0f, 0f, 0f, 0f, 1f, 1f, ModuleEffect.DamageType.Physical, 1f, false, base.gameObject.transform.position, base.gameObject, base.gameObject, null, 0, false, true, false, false, false, false, false, false, false, false, false);
            this.lastDeath = healthData;
            return;
        }
        // When the local player made the kill, a kill counter on a parent object goes up and a
        // notification appears, provided that counter exists.
        if (gameObject == PlayerControlClient.localPlayer)
        {
            NetworkKilledPlayerCount componentInParents = GameObjectExtensions.GetComponentInParents<NetworkKilledPlayerCount>(base.gameObject, true);
            if (componentInParents)
            {
                componentInParents.IncrementTimesKilled();
                IGameUI.PrimaryNotification("Defeated", true, 3, Faction.UNKNOWN, null, gameObject, base.gameObject, TUUINotification.PriorityLevel.Overide);
            }
        }
        PlayerInterface componentInChildren = gameObject.GetComponentInChildren<PlayerInterface>();
        WeaponData weaponData = null;
        if (componentInChildren)
        {
            BotData botData = componentInChildren.GetBotData();
            // The weapon index is bounds-checked against the killer's weapon list, so a bad id
            // leaves weaponData null and the kill log icon empty.
            if (botData != null && botData.m_WeaponData != null && weaponInfoId >= 0 && weaponInfoId < botData.m_WeaponData.Length && botData.m_WeaponData[weaponInfoId] != null)
            {
                weaponData = botData.m_WeaponData[weaponInfoId];
            }
        }
        string icon = string.Empty;
        if (weaponData != null && !weaponData.m_KillLogIcon.IsNullOrWhiteSpace())
        {
            icon = weaponData.m_KillLogIcon;
        }
        HealthComponent component = gameObject.GetComponent<HealthComponent>();
        if (component)
        {
            // Records the killer's current health and shields, with the action id. The fallback
            // below has zeros and action 0.
            healthData = new HealthAdjustInfo(component.Health, component.Shields, component.MaxHealth, component.MaxShields, 1f, 1f, ModuleEffect.DamageType.Physical, 1f, false, gameObject.transform.position, gameObject, base.gameObject, weaponData, actionId, false, true, false, false, false, false, false, false, false, false, false);
        }
        else
        {
            healthData = new HealthAdjustInfo(0f, 0f, 0f, 0f, 1f, 1f, ModuleEffect.DamageType.Physical, 1f, false, gameObject.transform.position, gameObject, base.gameObject, weaponData, 0, false, true, false, false, false, false, false, false, false, false, false);
        }
        // lastDeath is stored before OnDeath is broadcast, so receivers can already read it.
        this.lastDeath = healthData;
        base.BroadcastMessage("OnDeath", healthData, SendMessageOptions.DontRequireReceiver);
        IGameUI.OnDeath(gameObject, base.gameObject, icon);
        if (this.m_DeathEvent != null)
        {
            this.m_DeathEvent(new DeathEventInfo(base.gameObject, gameObject));
        }
        if (!string.IsNullOrEmpty(this.m_onDeathSoundEffect))
        {
            AudioManager.PostEvent(this.m_onDeathSoundEffect, Fabric.ActionType.PlaySound, base.gameObject);
        }
    }

    /// <summary>
    /// The miss, evade, absorb, immunity and redirect RPCs below all follow one pattern. Only the
    /// attacker's client shows feedback, on the victim's ProxyHUDComponent.
    /// </summary>
    [RPC]
    public void OnRemoteMiss(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID)
    {
        uLink.NetworkView networkView2 = uLink.NetworkView.Find(victimRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != attackerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendMiss(false);
        }
    }

    [RPC]
    public void OnRemoteEvade(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID)
    {
        uLink.NetworkView networkView2 = uLink.NetworkView.Find(victimRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        uLink.NetworkView networkView3 = null;
        if (ownerNetworkUser != null)
        {
            // Here the local owner's view comes from NetworkView.Get instead of its networkView
            // property. The same owner comparison then follows.
            networkView3 = uLink.NetworkView.Get(ownerNetworkUser);
        }
        if (networkView3 == null || networkView3.viewID.owner != attackerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendEvade(false);
        }
    }

    [RPC]
    public void OnRemoteAbsorb(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID)
    {
        uLink.NetworkView networkView2 = uLink.NetworkView.Find(victimRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != attackerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendAbsorb(false);
        }
    }

    [RPC]
    public void OnRemoteImmuneToDamage(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID)
    {
        uLink.NetworkView networkView2 = uLink.NetworkView.Find(victimRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != attackerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendImmuneToDamage(false);
        }
    }

    [RPC]
    public void OnRemoteImmuneToHeal(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID)
    {
        uLink.NetworkView networkView2 = uLink.NetworkView.Find(victimRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != attackerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendImmuneToHeal(false);
        }
    }

    [RPC]
    public void OnRemoteRedirect(uLink.NetworkViewID attackerRpcID, uLink.NetworkViewID victimRpcID, ModuleEffect.DamageType damageType, float healthDamage, float shieldDamage)
    {
        uLink.NetworkView networkView2 = uLink.NetworkView.Find(victimRpcID);
        NetworkUserClient ownerNetworkUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (ownerNetworkUser == null || ownerNetworkUser.networkView.viewID.owner != attackerRpcID.owner)
        {
            return;
        }
        ProxyHUDComponent component = networkView2.gameObject.GetComponent<ProxyHUDComponent>();
        if (component)
        {
            component.SendRedirect(damageType, healthDamage, shieldDamage, false);
        }
    }

    /// <summary>
    /// Applies a server health value. Equal values count as a decrease, which is the default
    /// direction.
    /// </summary>
    [RPC]
    private void UpdateHealth(float newHealth)
    {
        HealthComponent.HealthFX.ActivateOn activateOn = HealthComponent.HealthFX.ActivateOn.HealthDecrease;
        if (this.m_Health < newHealth)
        {
            activateOn = HealthComponent.HealthFX.ActivateOn.HealthIncrease;
            // Any rise in health shows the regen effects and starts their display timer.
            GameObject[] regenEffects = this.m_regenEffects;
            for (int i = 0; i < regenEffects.Length; i++)
            {
                regenEffects[i].SetActive(true);
                this.m_healthShowingTimeLeft = this.m_healthShowingTime;
            }
        }
        else if (this.m_Health > newHealth)
        {
            activateOn = HealthComponent.HealthFX.ActivateOn.HealthDecrease;
        }
        // Written through the setter, so crossing the disabled threshold sends OnDisabled or
        // OnEnabled.
        this.m_Health = newHealth;
        // Current health as a percentage of max. For example, 50 of 200 gives 25.
        float num = 100f / this.MaxHealth * this.m_Health;
        if (this.m_HealthFX != null && this.m_HealthFX.Length > 0)
        {
            // Threshold effects are picked only while the player control reports robot form. In
            // other forms the current effect is left as it is.
            if (this.m_PlayerInterface && this.m_PlayerInterface.GetPlayerControl() && this.m_PlayerInterface.GetPlayerControl().IsRobot())
            {
                // Among the entries matching the direction, picks the one with the lowest
                // threshold. With thresholds 50 and 25, health at 20% picks 25, and at 40% picks
                // 50. At 60% nothing matches, so -1 is picked.
                int num2 = -1;
                for (int j = 0; j < this.m_HealthFX.Length; j++)
                {
                    if (activateOn == this.m_HealthFX[j].m_ActivateOn && num <= this.m_HealthFX[j].m_HealthPercentageForActivation)
                    {
                        if (num2 == -1)
                        {
                            num2 = j;
                        }
                        else if (this.m_HealthFX[j].m_HealthPercentageForActivation < this.m_HealthFX[num2].m_HealthPercentageForActivation)
                        {
                            num2 = j;
                        }
                    }
                }
                // Effects change only when the pick changes, so repeated updates inside one band
                // don't restart them.
                if (num2 != this.m_CurrentHealthFXIndex)
                {
                    if (this.m_CurrentHealthFXIndex != -1)
                    {
                        if (!this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Audio.IsNullOrWhiteSpace())
                        {
                            AudioManager.PostEvent(this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Audio, Fabric.ActionType.StopSound, base.gameObject);
                        }
                        this.m_CurrentHealthFXIndex = -1;
                        if (this.m_CurrentHealthVE != null)
                        {
                            this.m_CurrentHealthVE.Stop(true, false);
                            this.m_CurrentHealthVE = null;
                        }
                    }
                    if (num2 != -1)
                    {
                        this.m_CurrentHealthFXIndex = num2;
                        if (this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Vfx != null)
                        {
                            this.m_CurrentHealthVE = VisualEffect.Play(this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Vfx, base.gameObject, null, 0u, 1f, null);
                        }
                        if (!this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Audio.IsNullOrWhiteSpace())
                        {
                            AudioManager.PostEvent(this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Audio, base.gameObject, default(Fabric.InitialiseParameters));
                        }
                        // DSP sound changes apply only to the local player's own unit.
                        if (this.m_IsLocalClient)
                        {
                            if (!this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPAudio.IsNullOrWhiteSpace())
                            {
                                AudioManager.PostEvent(this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPAudio, Fabric.ActionType.PlaySound, base.gameObject);
                            }
                            if (this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPEvent != null && this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPEvent.Length > 0)
                            {
                                for (int j = 0; j < this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPEvent.Length; j++)
                                {
                                    AudioManager.PostEvent(this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPEvent[j].m_EventName, Fabric.ActionType.SetDSPParameter, this.m_HealthFX[this.m_CurrentHealthFXIndex].m_DSPEvent[j].m_DSPParameterData, base.gameObject, default(Fabric.InitialiseParameters), false);
                                }
                            }
                        }
                        // Tells other systems which threshold is now active.
                        TUEventHealthFX obj = new TUEventHealthFX
                        {
                            health = this.m_HealthFX[this.m_CurrentHealthFXIndex].m_HealthPercentageForActivation
                        };
                        EventDispatcher.instance.DispatchEvent(obj, true);
                    }
                }
            }
        }
        // Help requests go out only from the local player's unit, on a drop that leaves it alive
        // and at or below the start percentage, once the cooldown has run out. The radio message
        // is chosen 50/50 between the two kinds.
        if (this.m_IsLocalClient && activateOn == HealthComponent.HealthFX.ActivateOn.HealthDecrease && this.m_Health > 0f && num <= this.m_RequestHealHealthPercentStart && this.m_RequestHealCooldownTimer <= 0f && this.m_PlayerInterface && this.m_PlayerInterface.m_PlayerControlClient)
        {
            if (UnityEngine.Random.value < 0.5)
            {
                this.m_PlayerInterface.m_PlayerControlClient.SendRadioMessage(Radio.Message.RepairMeUrgent);
            }
            else
            {
                this.m_PlayerInterface.m_PlayerControlClient.SendRadioMessage(Radio.Message.NeedBackup);
            }
            this.m_RequestHealCooldownTimer = this.m_RequestHealCooldownMaxLength;
        }
        // Recovering to the reset percentage caps the remaining cooldown at the minimum length.
        // For example, 20 s left with a minimum of 5 becomes 5.
        if (this.m_IsLocalClient && activateOn == HealthComponent.HealthFX.ActivateOn.HealthIncrease && num >= this.m_RequestHealHealthPercentReset && this.m_RequestHealCooldownTimer > this.m_RequestHealCooldownMinLength)
        {
            this.m_RequestHealCooldownTimer = this.m_RequestHealCooldownMinLength;
        }
    }

    /// <summary>
    /// The depletion effect plays only on the change from positive to zero or below, not on later
    /// updates that stay at zero.
    /// </summary>
    [RPC]
    private void UpdateShields(float newShields)
    {
        if (this.m_Shields > 0f && newShields <= 0f)
        {
            if (this.m_ShieldDepletedVFX != null)
            {
                VisualEffect.Play(this.m_ShieldDepletedVFX, base.gameObject, null, 0u, 1f, null);
                // The depletion audio sits inside the VFX check, so it plays only when a depletion
                // VFX is assigned.
                if (!this.m_ShieldDepletedAudio.IsNullOrWhiteSpace())
                {
                    AudioManager.PostEvent(this.m_ShieldDepletedAudio, base.gameObject, default(Fabric.InitialiseParameters));
                }
            }
            if (this.m_IsLocalClient)
            {
                AudioManager.PostEvent("GUI/CombatHud/PlayerShield_Depleted", Fabric.ActionType.PlaySound, base.gameObject);
            }
        }
        this.m_Shields = newShields;
    }

    [RPC]
    private void UpdateMaxHealth(float newMaxHealth)
    {
        // Only the cap changes here. Current health is not clamped to the new value.
        this.m_MaxHealth = newMaxHealth;
    }

    [RPC]
    private void UpdateMaxShields(float newMaxShields)
    {
        this.m_MaxShields = newMaxShields;
    }

    [RPC]
    private void OnRemoteReset()
    {
        this.m_IsAlive = true;
    }

    /// <summary>
    /// Recharge sounds play on the local player's unit only when recharging starts, one for each of
    /// shields and health that is below its max.
    /// </summary>
    [RPC]
    public void OnHealthRecharging(bool rechargingNewState)
    {
        this.recharging = rechargingNewState;
        if (this.m_IsLocalClient && this.recharging)
        {
            if (this.m_Shields < this.m_MaxShields)
            {
                AudioManager.PostEvent("GUI/CombatHud/PlayerShield_Recharge", Fabric.ActionType.PlaySound, base.gameObject);
            }
            if (this.m_Health < this.m_MaxHealth)
            {
                AudioManager.PostEvent("GUI/CombatHud/PlayerHealth_Recharge", Fabric.ActionType.PlaySound, base.gameObject);
            }
        }
    }

    /// <summary>
    /// Stops the active entry's audio and VFX and resets the index. It does nothing when no entry
    /// is active.
    /// </summary>
    private void StopDamageVFX()
    {
        if (this.m_CurrentHealthFXIndex != -1)
        {
            if (!this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Audio.IsNullOrWhiteSpace())
            {
                AudioManager.PostEvent(this.m_HealthFX[this.m_CurrentHealthFXIndex].m_Audio, Fabric.ActionType.StopSound, base.gameObject);
            }
            this.m_CurrentHealthFXIndex = -1;
            if (this.m_CurrentHealthVE != null)
            {
                this.m_CurrentHealthVE.Stop(true, false);
                this.m_CurrentHealthVE = null;
            }
        }
    }

    /// <summary>
    /// Threshold effects stop when a transform begins. They come back only when a later health
    /// update picks an entry.
    /// </summary>
    public void TransformStarted()
    {
        this.StopDamageVFX();
    }

    /// <summary>
    /// Every write re-checks the disabled threshold. With m_disabledOnHealthPercent at 30, going
    /// from 35 to 25 out of 100 sends OnDisabled once, and climbing back to 30 or above sends
    /// OnEnabled.
    /// </summary>
    public float m_Health
    {
        get
        {
            return this._Health;
        }
        set
        {
            this._Health = value;
            bool flag = this.m_disabledOnHealthPercent > this._Health / this.MaxHealth * 100f;
            if (this.m_isDisabled != flag)
            {
                HealthAdjustInfo healthData = new HealthAdjustInfo(0f, 0f, 0f, 0f, 1f, 1f, ModuleEffect.DamageType.Physical, 1f, false, base.gameObject.transform.position, null, base.gameObject, null, 0, false, true, false, false, false, false, false, false, false, false, false);
                string message = (!flag) ? "OnEnabled" : "OnDisabled";
                base.SendMessage(message, healthData, SendMessageOptions.DontRequireReceiver);
            }
            this.m_isDisabled = flag;
        }
    }

    public bool IsInvincible()
    {
        return this.m_Invincible;
    }

    public void SetInvincible(bool value)
    {
        this.m_Invincible = value;
    }

    public bool IsNotHealable()
    {
        return this.m_NotHealable;
    }

    public void SetNotHealable(bool value)
    {
        this.m_NotHealable = value;
    }

    public bool IsDisabled()
    {
        return this.m_isDisabled;
    }

    private void Awake()
    {
        this.m_SimpleBotStatInterface = base.GetComponent<SimpleBotStatInterface>();
    }

    /// <summary>
    /// Refills health and shields to their max values. These come from the stat interface when
    /// present, or else stay as set on the component. Writes go to _Health directly, so no
    /// enable/disable message is sent.
    /// </summary>
    public void uLink_OnNetworkInstantiate()
    {
        this._Health = this.MaxHealth;
        this.m_Shields = this.MaxShields;
        if (this.m_SimpleBotStatInterface == null)
        {
            Logging.Logger.WarningConcat<GameLog>(GameLog.GAME_COMPONENTS, new object[]
            {
                "HealthComponent failed to get SimpleBotStatInterface: ",
                base.gameObject,
                ". This means you have default health and shields and regeneration won't work."
            });
        }
        else
        {
            this.m_MaxHealth = this.m_SimpleBotStatInterface.CalculateMaxHealth();
            this._Health = this.MaxHealth;
            this.m_MaxShields = this.m_SimpleBotStatInterface.CalculateMaxShield();
            this.m_Shields = this.MaxShields;
        }
        // Makes sure a ModuleController exists on this object, adding one if needed.
        this.m_ModuleController = base.GetComponent<ModuleController>();
        if (this.m_ModuleController == null)
        {
            this.m_ModuleController = base.gameObject.AddComponent<ModuleController>();
        }
    }

    /// <summary>
    /// _Start has to run first, because it finds the local client and player interface before
    /// values are set.
    /// </summary>
    private void Start()
    {
        this._Start();
        this.uLink_OnNetworkInstantiate();
        this.m_LastSpawnTime = Time.time;
    }

    private void Update()
    {
        this._Update();
    }

    /// <summary>
    /// Shields clamp to 0 through max. The health floor is 0, or 1 when the damage is non-lethal,
    /// and a positive min cap replaces either. For example, health 10 with -50 gives 0, or 1 if
    /// non-lethal, or 20 with a cap of 20.
    /// </summary>
    public void HealthChange(float healthChange, float shieldChange, bool treatDamageAsNonLethal = false)
    {
        this.m_Shields = Mathf.Clamp(this.Shields + shieldChange, 0f, this.MaxShields);
        float num = 0f;
        if (treatDamageAsNonLethal)
        {
            num = 1f;
        }
        if (this.m_minHealthCap > 0)
        {
            num = (float)this.m_minHealthCap;
        }
        this.m_Health = Mathf.Clamp(this.Health + healthChange, num, this.MaxHealth);
    }

    private static bool IsEnemy(GameObject source, GameObject target)
    {
        return FactionProvider.IsEnemy(source, target);
    }

    /// <summary>
    /// A null source, such as damage with no owner, can always damage. Otherwise only an enemy of
    /// the target can.
    /// </summary>
    public static bool CanDamage(GameObject source, GameObject target)
    {
        return source == null || IsEnemy(source, target);
    }

    /// <summary>
    /// A null source can always heal. Otherwise any source that is not an enemy of the target can.
    /// </summary>
    public static bool CanHeal(GameObject source, GameObject target)
    {
        return source == null || !IsEnemy(source, target);
    }

    public bool IsAlive
    {
        get
        {
            return this.m_IsAlive;
        }
    }

    public float MaxHealth
    {
        get
        {
            return this.m_MaxHealth;
        }
    }

    public float MaxShields
    {
        get
        {
            return this.m_MaxShields;
        }
    }

    public float Health
    {
        get
        {
            return this.m_Health;
        }
    }

    public float Shields
    {
        get
        {
            return this.m_Shields;
        }
    }

    /// <summary>
    /// Health is clamped to 0 through max before dividing, so the result stays between 0 and 1. For
    /// example, 150 of 100 gives 1.
    /// </summary>
    public float GetNormalisedHealthValue()
    {
        float a = this.Health;
        a = Mathf.Clamp(a, 0f, this.MaxHealth);
        return a / this.MaxHealth;
    }

    public float GetNormalisedShieldValue()
    {
        float a = this.Shields;
        a = Mathf.Clamp(a, 0f, this.MaxShields);
        return a / this.MaxShields;
    }

    /// <summary>
    /// Takes a 0 to 100 percentage without clamping. For example, max 200 at 25 gives 50. It goes
    /// through the setter, so disabled messages can fire.
    /// </summary>
    public void SetHealthPercent(float percent)
    {
        this.m_Health = this.MaxHealth * percent / 100f;
    }

    public void SetShieldPercent(float percent)
    {
        this.m_Shields = this.MaxShields * percent / 100f;
    }

    /// <summary>
    /// Recomputes max health after a modifier change. A unit that was full within 5 s of spawning
    /// is refilled to the new max, and otherwise health is only clamped down. For example, max
    /// going from 100 to 120 at full health 3 s after spawn gives 120, but 10 s after it stays 100.
    /// </summary>
    public void OnSparkModiferChange()
    {
        bool flag = false;
        float health = this.Health;
        if (health == this.MaxHealth)
        {
            flag = true;
        }
        if (this.m_SimpleBotStatInterface != null)
        {
            this.m_MaxHealth = this.m_SimpleBotStatInterface.CalculateMaxHealth();
        }
        if (Time.time < this.m_LastSpawnTime + 5f && flag)
        {
            this.m_Health = this.MaxHealth;
        }
        if (this.Health > this.MaxHealth)
        {
            this.m_Health = this.MaxHealth;
        }
    }

    /// <summary>
    /// Same rule as OnSparkModiferChange, applied to shields and the recalculated max shield.
    /// </summary>
    public void OnChargeModiferChange()
    {
        bool flag = false;
        float shields = this.Shields;
        if (shields == this.MaxShields)
        {
            flag = true;
        }
        if (this.m_SimpleBotStatInterface != null)
        {
            this.m_MaxShields = this.m_SimpleBotStatInterface.CalculateMaxShield();
        }
        if (Time.time < this.m_LastSpawnTime + 5f && flag)
        {
            this.m_Shields = this.MaxShields;
        }
        if (this.Shields > this.MaxShields)
        {
            this.m_Shields = this.MaxShields;
        }
    }

    public void SetMinHealthCap(int value)
    {
        this.m_minHealthCap = value;
    }

    /// <summary>
    /// Takes a 0 to 1 fraction, unlike SetHealthPercent. For example, max 500 at 0.2 gives a floor
    /// of 100, with any fraction of a point rounded down.
    /// </summary>
    public void SetMinHealthCapRel(float percentage)
    {
        this.SetMinHealthCap(Mathf.FloorToInt(this.m_MaxHealth * percentage));
    }

    /// <summary>
    /// Ignored while alive, so a duplicate respawn doesn't refill a living unit. It restores full
    /// values through the setters and restarts the 5-second modifier window.
    /// </summary>
    [RPC]
    public void OnRespawn(SpawnTransform spawn)
    {
        if (this.m_IsAlive)
        {
            return;
        }
        this.m_IsAlive = true;
        this.m_Health = this.MaxHealth;
        this.m_Shields = this.MaxShields;
        this.m_LastSpawnTime = Time.time;
    }
}
