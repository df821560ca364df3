/*
 * Applies numbered upgrade levels to a constructed object when the DoUpgrade RPC arrives. Each
 * Level entry sets which effects apply through flags, per-faction projectile module IDs and
 * per-faction radar materials. The coroutine swaps projectile modules if flagged and renames the
 * HUD locator sprites. It then waits for streamed assets and for the radar marker's object before
 * setting the faction's upgraded radar material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeConstructedComponent : uLink.MonoBehaviour
{
    [System.Serializable]
    public class Level
    {
        /// <summary>
        /// The flag values are single bits and can be combined. For example, 5 means
        /// ProjectileModule plus ApplyBuff.
        /// </summary>
        [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
        public enum Flags
        {
            ProjectileModule    = 1 << 0,
            HealthAndShields    = 1 << 1,
            ApplyBuff			= 1 << 2
        }
        public Flags            flags;

        [talneria.ObjectiveId]
        public int              projectileModuleAutobot;
        [talneria.ObjectiveId]
        public int              projectileModuleDecepticon;

        public float            maxHealthMultiplier;
        public float            maxShieldMultiplier;

		[talneria.ObjectiveId]
		public int				buffModule;
		
		[PrefabAssetStreamMe]
        public Material         radarUpgradedAutobot;
        [PrefabAssetStreamMe]
        public Material         radarUpgradedDecepticon;
    }

    public List<Level>      levels;

    public bool             debugUpgrade;
    public string           WSIUpgradeName;


    /// <summary>
    /// level is used directly as an index into levels.
    /// </summary>
    [RPC]
    private void DoUpgrade(int level)
    {
        StartCoroutine(DoUpgradeCoroutine(level));
    }

    private IEnumerator DoUpgradeCoroutine(int level)
    {
        GameObject turretGameObject = gameObject;
        // Only the ProjectileModule bit is tested in this component. With flags 5, for example,
        // the projectile upgrade runs. The multipliers and buffModule fields are not read here.
        if((levels[level].flags & Level.Flags.ProjectileModule) != 0)
        {
            UpgradeProjectile(levels[level]);
        }

        LocatorHUDComponent component = turretGameObject.GetComponent<LocatorHUDComponent>();
        if(component)
        {
            component.enabled = false;
            // The same WSIUpgradeName is given to the Autobot, Decepticon and neutral sprites, and
            // the component is re-enabled afterwards.
            component.autobotSprite = WSIUpgradeName;
            component.decepticonSprite = WSIUpgradeName;
            component.neutralSprite = WSIUpgradeName;
            component.enabled = true;
        }

        RadarMarker marker = turretGameObject.GetComponent<RadarMarker>();
        if(marker)
        {
            // Each wait yields one frame at a time. If the streamed assets never load, or the
            // marker never creates its object, the coroutine keeps waiting and the material is
            // never set.
            while(!PrefabAssetStreamer.AssetsAreLoaded(this))
            {
                yield return null;
            }

            while(marker.m_createdobj == null)
            {
                yield return null;
            }

            FactionComponent factionComponent = turretGameObject.GetComponent<FactionComponent>();
            if(factionComponent)
            {
                // Only AUTOBOT and DECEPTICON get a new material; any other faction value leaves
                // the marker unchanged.
                GameplayFactionId playerFaction = factionComponent.faction;

                if(playerFaction == GameplayFactionId.AUTOBOT)
                {
                    marker.m_createdobj.renderer.material = levels[level].radarUpgradedAutobot;
                }
                else if(playerFaction == GameplayFactionId.DECEPTICON)
                {
                    marker.m_createdobj.renderer.material = levels[level].radarUpgradedDecepticon;
                }
            }
        }
    }

    /// <summary>
    /// Every ProjectileLauncher in the children gets the same module. DECEPTICON selects the
    /// Decepticon module, and any other faction, including an unknown one, selects the Autobot
    /// module.
    /// </summary>
    private void UpgradeProjectile(Level level)
    {
        ProjectileLauncher[] launchers = GetComponentsInChildren<ProjectileLauncher>();

        foreach(ProjectileLauncher launcher in launchers)
        {
            if(FactionProvider.GetFaction(gameObject, true) == Faction.DECEPTICON)
            {
                launcher.module = level.projectileModuleDecepticon;
            }
            else
            {
                launcher.module = level.projectileModuleAutobot;
            }
        }
    }

}
