/*
 * Receives a teleport RPC and plays the effect for the given faction at both the source and
 * destination points. It also posts that faction's audio event on this object. Only AUTOBOT and
 * DECEPTICON have effects. For any other faction value the switch matches no case, so nothing
 * plays.
 */
using uLink;
using UnityEngine;

public class AutoJoinDestinationController : uLink.MonoBehaviour
{
    [UnityEngine.RPC]
    private void Teleport(Faction faction, Vector3 source, Vector3 destination)
    {
        switch (faction)
        {
            case Faction.AUTOBOT:
                {
                    // The same prefab is played at each end of the teleport, first at the source
                    // and then at the destination.
                    VisualEffect.Play(this.teleportVfxAutobot, source, 0, null);
                    VisualEffect.Play(this.teleportVfxAutobot, destination, 0, null);
                    AudioManager.PostEvent(this.teleportAudioEventAutobot, base.gameObject, null);
                    return;
                }

            case Faction.DECEPTICON:
                {
                    VisualEffect.Play(this.teleportVfxDecepticon, source, 0, null);
                    VisualEffect.Play(this.teleportVfxDecepticon, destination, 0, null);
                    AudioManager.PostEvent(this.teleportAudioEventDecepticon, base.gameObject, null);
                    return;
                }
        }
    }

    /// <summary>
    /// These per-faction prefabs and event names are set in the inspector.
    /// </summary>
    public GameObject teleportVfxAutobot;
    public GameObject teleportVfxDecepticon;
    public string teleportAudioEventAutobot;
    public string teleportAudioEventDecepticon;
}
