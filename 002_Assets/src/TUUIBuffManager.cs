/*
 * Builds shared lookup tables from integer buff keys to icon names and tint colours, and throttles
 * refreshes of the player's own buff display. Start registers for module-info events and fills the
 * static tables once. Each event only raises a pending flag, and Update turns that flag into at
 * most one refresh per second: it fetches the module info, then calls both instance managers. The
 * tables are static, so every instance and the target buff panel read the same data, and the
 * colours come from whichever instance ran Start first.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIBuffManager : MonoBehaviour
{
    public UIModuleInfo moduleInfo;

    public TUUIBuffInstanceManager buffInstanceManager;
    public TUUIBuffDetailInstanceManager buffDetailInstanceManager;

    /// <summary>
    /// Earliest Time.time at which the next refresh may run; set to one second after each refresh.
    /// </summary>
    private float nextUpdateTime;
	
	public static Dictionary<int, string> m_BuffIconNamesMapping = new Dictionary<int, string>();
	/// <summary>
	/// Keys must match those of m_BuffIconGenericColorMapping, because the target buff panel checks
	/// only this table before indexing both; a key added here without a colour would throw
	/// KeyNotFoundException there.
	/// </summary>
	public static Dictionary<int, string> m_BuffIconGenericNamesMapping = new Dictionary<int, string>();
	public static Dictionary<int, Color> m_BuffIconGenericColorMapping = new Dictionary<int, Color>();
	
	/// <summary>
	/// Copied into m_BuffIconGenericColorMapping when Start builds it; Color is a struct, so later
	/// edits to these fields do not change the table.
	/// </summary>
	public Color buffColor;
	public Color debuffColor;
	public Color teamColor;
	
	/// <summary>
	/// Starts true and nextUpdateTime starts at zero, so the first Update refreshes at once without
	/// waiting for an event.
	/// </summary>
	private bool pendingUpdate = true;

    /// <summary>
    /// Only marks work as pending, so a burst of events collapses into a single refresh in Update.
    /// </summary>
    private void UpdateModuleInfo(ModuleInfoUpdatedEventArg e)
    {
        pendingUpdate = true;
    }

    private void Update()
    {
        if (!pendingUpdate)
        {
            return;
        }
        // A refresh requested within a second of the last one is not dropped: the flag stays set
        // and it runs when the gate opens. For example, a refresh at 10.0 and an event at 10.3
        // give the next refresh at 11.0.
        if (Time.time < nextUpdateTime)
            return;
        // The module info is stored before the instance managers are told to update.
        moduleInfo = IGameUI.GetUIModuleInfo();
        buffInstanceManager.UpdateModuleInfo();
        buffDetailInstanceManager.UpdateModuleInfo();
        nextUpdateTime = Time.time + 1;
        pendingUpdate = false;
    }
	
	void Start()
	{
		// Registered before the early return so every instance receives events, even when another
		// instance already built the tables.
		EventDispatcher.instance.AddEventListener<ModuleInfoUpdatedEventArg>(this, UpdateModuleInfo);
		
		// The tables are static and outlive this object. Checking one known key skips rebuilding,
		// since Dictionary.Add throws ArgumentException on a duplicate key.
		if(m_BuffIconNamesMapping.ContainsKey(810549249)) return;
		
		m_BuffIconNamesMapping.Add(810549249, "autonano");
		m_BuffIconNamesMapping.Add(810549253, "beampolarizer_onowner");
		m_BuffIconNamesMapping.Add(810549254, "beamprotector");
		m_BuffIconNamesMapping.Add(810549255, "channelcharge");
		m_BuffIconNamesMapping.Add(810549256, "circuitswitcher");
		m_BuffIconNamesMapping.Add(810549261, "dimensionsplitter");
		m_BuffIconNamesMapping.Add(810549262, "disruptioncharge");
		m_BuffIconNamesMapping.Add(810549257, "damagedealt_decrease");
		m_BuffIconNamesMapping.Add(810549258, "damagedealt_increase");
		m_BuffIconNamesMapping.Add(810549263, "energonpolarizer");
		m_BuffIconNamesMapping.Add(810549264, "evasioncomputer");
		m_BuffIconNamesMapping.Add(810549267, "hullpolarizer");
		m_BuffIconNamesMapping.Add(810549268, "hungryforrevenge");
		m_BuffIconNamesMapping.Add(810549269, "ionicscrambler_allies");
		m_BuffIconNamesMapping.Add(810549270, "jumpcrux");
		m_BuffIconNamesMapping.Add(810549271, "lifeforcecapture");
		m_BuffIconNamesMapping.Add(810549272, "localisedgroundbridge_phased");
		m_BuffIconNamesMapping.Add(810549273, "lockconversion");
		m_BuffIconNamesMapping.Add(810549274, "markedfordeath");
		m_BuffIconNamesMapping.Add(810549275, "matteranchor");
		m_BuffIconNamesMapping.Add(810549276, "mirroredinterlink");
		m_BuffIconNamesMapping.Add(810549277, "nanitecoolant");
		m_BuffIconNamesMapping.Add(810549278, "napalmdot_primary");
		m_BuffIconNamesMapping.Add(810549279, "napalmdot_special");
		m_BuffIconNamesMapping.Add(810549280, "nozzleconversion");
		m_BuffIconNamesMapping.Add(810549281, "offensivereprise");
		m_BuffIconNamesMapping.Add(810549284, "pistolrepeater");
		m_BuffIconNamesMapping.Add(810549285, "positronicconduit");
		m_BuffIconNamesMapping.Add(810549286, "powersurge");
		m_BuffIconNamesMapping.Add(810549287, "projectileaccelerator");
		m_BuffIconNamesMapping.Add(810549288, "repairreverser");
		m_BuffIconNamesMapping.Add(810549289, "repairtransducer");
		m_BuffIconNamesMapping.Add(810549290, "shieldflux");
		m_BuffIconNamesMapping.Add(810549291, "shockwaverounds");
		m_BuffIconNamesMapping.Add(810549292, "sparkmultiplicity");
		m_BuffIconNamesMapping.Add(810549295, "spiritbreaker");
		m_BuffIconNamesMapping.Add(810549296, "staticstorm");
		m_BuffIconNamesMapping.Add(810549299, "timetag");
		m_BuffIconNamesMapping.Add(810549300, "unstablereceiver");
		m_BuffIconNamesMapping.Add(810549301, "virusforge");
		m_BuffIconNamesMapping.Add(810549302, "virustransmitter");
		m_BuffIconNamesMapping.Add(810549303, "generic_buffprevention");
		m_BuffIconNamesMapping.Add(810549305, "generic_ccimmunity");
		m_BuffIconNamesMapping.Add(810549306, "generic_cloak");
		m_BuffIconNamesMapping.Add(810549307, "generic_damageabsorb_shields");
		m_BuffIconNamesMapping.Add(810549308, "generic_damagedealt_electrical_increase");
		m_BuffIconNamesMapping.Add(810549309, "generic_damagedealt_plasma_increase");
		m_BuffIconNamesMapping.Add(810549310, "generic_damagereceived_health_decrease");
		m_BuffIconNamesMapping.Add(810549311, "generic_damagereceived_increase");
		m_BuffIconNamesMapping.Add(810549312, "generic_damagereceived_shield_decrease");
		m_BuffIconNamesMapping.Add(810549313, "generic_disarm");
		m_BuffIconNamesMapping.Add(810549314, "generic_disorient");
		m_BuffIconNamesMapping.Add(810549315, "generic_dot_electrical");
		m_BuffIconNamesMapping.Add(810549316, "generic_dot_physical");
		m_BuffIconNamesMapping.Add(810549317, "generic_dot_plasma");
		m_BuffIconNamesMapping.Add(810549318, "generic_healingdone_increase");
		m_BuffIconNamesMapping.Add(810549319, "generic_healingreceived_decrease");
		m_BuffIconNamesMapping.Add(810549320, "generic_hot");
		m_BuffIconNamesMapping.Add(810549321, "generic_immobilise");
		m_BuffIconNamesMapping.Add(810549322, "generic_misschance");
		m_BuffIconNamesMapping.Add(810549323, "generic_stun");
		m_BuffIconNamesMapping.Add(810549324, "nanochannel");
		m_BuffIconNamesMapping.Add(810549325, "steadfast");
		m_BuffIconNamesMapping.Add(810549326, "retaliation");
		m_BuffIconNamesMapping.Add(810549329, "generic_TeamBuff");
		
		// Each generic key also gets a colour below: decrease entries get debuffColor, increase
		// entries get buffColor and the team entry gets teamColor.
		m_BuffIconGenericNamesMapping.Add(810680343, "defence_decrease");
		m_BuffIconGenericNamesMapping.Add(810680344, "defence_increase");
		m_BuffIconGenericNamesMapping.Add(810680345, "health_decrease");
		m_BuffIconGenericNamesMapping.Add(810680346, "health_increase");
		m_BuffIconGenericNamesMapping.Add(810680347, "output_increase");
		m_BuffIconGenericNamesMapping.Add(810680348, "output_decrease");
		m_BuffIconGenericNamesMapping.Add(810680349, "speed_decrease");
		m_BuffIconGenericNamesMapping.Add(810680350, "speed_increase");
		m_BuffIconGenericNamesMapping.Add(810680351, "systemsdecrease");
		m_BuffIconGenericNamesMapping.Add(810680352, "systemsincrease");
		m_BuffIconGenericNamesMapping.Add(810680353, "generic_TeamBuff");
		
		m_BuffIconGenericColorMapping.Add(810680343, debuffColor);
		m_BuffIconGenericColorMapping.Add(810680344, buffColor);
		m_BuffIconGenericColorMapping.Add(810680345, debuffColor);
		m_BuffIconGenericColorMapping.Add(810680346, buffColor);
		m_BuffIconGenericColorMapping.Add(810680347, buffColor);
		m_BuffIconGenericColorMapping.Add(810680348, debuffColor);
		m_BuffIconGenericColorMapping.Add(810680349, debuffColor);
		m_BuffIconGenericColorMapping.Add(810680350, buffColor);
		m_BuffIconGenericColorMapping.Add(810680351, debuffColor);
		m_BuffIconGenericColorMapping.Add(810680352, buffColor);
		m_BuffIconGenericColorMapping.Add(810680353, teamColor);
		
	}

    void OnDestroy()
    {
        // Unsubscribes so the dispatcher stops calling UpdateModuleInfo on a destroyed component;
        // the static tables stay filled.
        EventDispatcher.instance.RemoveEventListener<ModuleInfoUpdatedEventArg>(UpdateModuleInfo);
    }
}
