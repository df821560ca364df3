/*
 * Turns a context trigger into a healing station that cannot be used until ConstructionFinished
 * marks it active. CanInteract turns the activator away in this order: the station is inactive,
 * the activator has no HealthComponent, the factions fail the check when factionCheck is set, or
 * the activator already has full health and shields. Only if all of these pass does it defer to
 * the base check. UpdateParticleEffect is also an RPC. It switches between the active and idle
 * particle sets and posts the matching start, stop and loop audio events.
 */
using System;
using UnityEngine;
using StringChecks = StringExtensions;
using AudioEventArgs = Fabric.InitialiseParameters;
using AudioEventAction = Fabric.ActionType;

public class MedbayTrigger : ContextTrigger
{
    public override void Start()
    {
        base.Start();
    }
	
    /// <summary>
    /// Marks the station usable and switches the visuals to the idle set. Until this runs, m_active
    /// stays false and CanInteract reports the station as under construction.
    /// </summary>
    private void ConstructionFinished(bool stuffToHideWasUsed)
	{
        m_active = true;
        UpdateParticleEffect(false);
    }
	
	public override bool CanInteract(GameObject activator, out LocalizedString namedArguments)
	{
		if (!m_active)
		{
            namedArguments = LocalizedString.New(TextID.UIGameUnderConstruction, new object[] { TextManager.Text(TextID.NPCMedbayName) });
            return false;
        }
        HealthComponent component = activator.GetComponent<HealthComponent>();
        if (!component)
		{
            Logging.Logger.Warning(GameLog.TRIGGERS, new object[] { "Game object can't be healed", this });
            namedArguments = LocalizedString.New("Game object can't be healed", new object[0]);
            return false;
        }
		if (factionCheck)
		{
            Faction faction = FactionProvider.GetFaction(base.gameObject, true);
            if (faction != Faction.UNKNOWN)
			{
                bool flag = FactionProvider.GetFaction(activator, true) == faction;
				// flag is true for an activator of the same faction, and the activator is refused
				// when flag equals usedByOtherFaction. With usedByOtherFaction false, only other
				// factions are refused; with it true, only the station's own faction is. A station
				// of UNKNOWN faction skips this check.
				if (flag == usedByOtherFaction)
				{
                    namedArguments = null;
                    return false;
                }
            }
        }
        // Both values must reach 1 to count as full, so health 1.0 with shields 0.6 still allows
        // healing.
        if (component.GetNormalisedHealthValue() >= 1f && component.GetNormalisedShieldValue() >= 1f)
		{
            namedArguments = LocalizedString.New(TextID.UIGameFullHealthAlready, new object[0]);
            return false;
        }
        return base.CanInteract(activator, out namedArguments);
    }
	
	[AudioEventField("", false)]
	public string startAudio = "Object/Medbay/Activated_Start";
	
	[AudioEventField("", false)]
	public string stopAudio = "Object/Medbay/Activated_Stop";
	
	[AudioEventField("", false)]
	public string activeAudio = "Object/Medbay/Activated_Loop";
	
	[RPC]
	private void UpdateParticleEffect(bool active)
	{
        GameObject[] array = activeParticleEffectObjects;
        for (int i = 0; i < array.Length; i++)
        {
            array[i].SetActive(active);
        }

        GameObject[] array2 = idleParticleEffectObjects;
        for (int i = 0; i < array2.Length; i++)
        {
            array2[i].SetActive(!active);
        }
        // The one-shot start event fires before the loop starts. The loop is stopped later by
        // posting the same activeAudio name with StopSound. Blank event names are skipped.
        if (active)
        {
            if (!StringChecks.IsNullOrWhiteSpace(startAudio))
            {
                AudioManager.PostEvent(startAudio, base.gameObject, default(AudioEventArgs));
            }
            if (!StringChecks.IsNullOrWhiteSpace(activeAudio))
            {
                AudioManager.PostEvent(activeAudio, AudioEventAction.PlaySound, base.gameObject);
                return;
            }
        }
        else
        {
            if (!StringChecks.IsNullOrWhiteSpace(stopAudio))
            {
                AudioManager.PostEvent(stopAudio, base.gameObject, default(AudioEventArgs));
            }
            if (!StringChecks.IsNullOrWhiteSpace(activeAudio))
            {
                AudioManager.PostEvent(activeAudio, AudioEventAction.StopSound, base.gameObject);
            }
        }
    }
	
	public int healthPerCycle;

	public int shieldsPerCycle;

	public float healCycleFreq;

	public float healRadius;

	public GameObject[] activeParticleEffectObjects;
	
	public GameObject[] idleParticleEffectObjects;

	private bool m_active;
}
