/*
 * Context trigger for a defence cannon that allows interaction only once the owning faction's
 * power-level objective reaches powerLevelThreashold. A station whose faction is AUTOBOT reads
 * autobotPowerLevel; any other faction reads decepticonPowerLevel. The Flags bitmask can exempt
 * guest bots from charges.
 */
using System;
using global::UnityEngine;
using talneria;
using ObjectiveTracker = Objectives;

public class PhotonCannonDefenceTrigger : ContextTrigger
{
    public bool TestFlag(PhotonCannonDefenceTrigger.Flags flag)
    {
        // Bitwise test: with flags set to 1, testing GuestBotsAreExeptFromCharges gives 1 & 1 = 1,
        // which is non-zero, so the result is true.
        return (this.flags & flag) != (PhotonCannonDefenceTrigger.Flags)0;
    }

    public override bool CanInteract(global::UnityEngine.GameObject activator, out LocalizedString namedArguments)
    {
        int num = 0;
        if (FactionProvider.GetFaction(base.gameObject, true) == Faction.AUTOBOT)
		{
            num = ObjectiveTracker.GetObjective(this.autobotPowerLevel);
        }
        else
		{
            num = ObjectiveTracker.GetObjective(this.decepticonPowerLevel);
        }
        // The comparison is inclusive: a threshold of 3 passes at power level 3.
        if (num >= this.powerLevelThreashold)
        {
            return base.CanInteract(activator, out namedArguments);
        }
        namedArguments = LocalizedString.New("All 3 Power Sources required to Upgrade", new object[0]);
        return false;
    }

    public override void Interact(global::UnityEngine.GameObject activator)
    {
        // Interaction is refused unless the one-argument CanInteract check passes.
        if (!this.CanInteract(activator))
        {
            return;
        }
        base.Interact(activator);
    }

    public override bool PlayerIsExeptFromCharges(global::UnityEngine.GameObject botRoot)
    {
        if (TestFlag(Flags.GuestBotsAreExeptFromCharges))
        {
            PlayerInterface component = botRoot.GetComponent<PlayerInterface>();
            // The Unity bool conversion treats a missing PlayerInterface as false, so non-players
            // are never exempt.
            if ((bool)component && component.GetBotData().m_IsGuestBot)
            {
                return true;
            }
        }

        return false;
    }

    public PhotonCannonDefenceTrigger.Flags flags;

    [ObjectiveId]
    public int autobotPowerLevel;

    [ObjectiveId]
    public int decepticonPowerLevel;

    public int powerLevelThreashold;

    public float initialDelay = 120f;

    public float initialSpeedUpPerEnergon = 2f;

    public float fireRateSlow = 20f;

    public float fireRateFast = 5f;

    public float fireRateSpeedUpPerEnergon = 1f;

    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        GuestBotsAreExeptFromCharges = 1
    }
}
