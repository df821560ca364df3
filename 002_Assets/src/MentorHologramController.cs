/*
 * Plays mentor messages on child holograms chosen by actor and fades in child VFX targets along
 * with them. Start maps each child MentorHologram by its actor and hides every fade target.
 * PlayMessage shows the message's timeline on the matching hologram and activates the fade
 * targets, and HideMentor lets those targets continue. A registered message can also be played
 * over the network by its hash code.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(uLinkNetworkView))]
public class MentorHologramController : uLink.MonoBehaviour
{
	private VFX_AnimationEventControl[] m_fadeAnimationTargets;
    public float m_globalDelay = 45.0f;

    private Dictionary<int, MentorHologram.Message> m_messages = new Dictionary<int, MentorHologram.Message>();
	private Dictionary<MentorHologram.Actor, MentorHologram> m_holograms = new Dictionary<MentorHologram.Actor, MentorHologram>();

	public void RegisterMessage(MentorHologram.Message a)
	{
		// Keyed by hash code, the same int that RPC_PlayMessage receives; Dictionary.Add throws if
		// two messages share a hash.
		m_messages.Add(a.GetHashCode(), a);
	}

    public void RegisterMessages(MentorHologram.Message[] a)
    {
        foreach (var message in a)
            RegisterMessage(message);
    }

	void Start()
	{
		foreach(MentorHologram hologram in this.GetComponentsInChildren<MentorHologram>())
		{
			// Two child holograms with the same actor make Add throw.
			m_holograms.Add(hologram.m_actor, hologram);
		}

		m_fadeAnimationTargets = this.GetComponentsInChildren<VFX_AnimationEventControl>();
		foreach(var fadeAnimationTarget in m_fadeAnimationTargets)
		{
			fadeAnimationTarget.gameObject.SetActive(false);
		}
	}

	[RPC]
    void RPC_PlayMessage(int message)
	{
		// The message must already be registered on this peer, or the lookup throws.
		PlayMessage(m_messages[message]);
	}

	public void PlayMessage(MentorHologram.Message a, System.Action b = null)
    {
		// check we have a valid actor
		if (a.m_actor != MentorHologram.Actor.NONE)
        {
			// get the hologram this message will rnu on
			MentorHologram hologram;
			m_holograms.TryGetValue(a.m_actor, out hologram);

			if (hologram == null)
			{
				Logging.Logger.ErrorFormat(GameLog.GAME_COMPONENTS, "couldn't find a hologram for actor {0}", a.m_actor, this);
				return;
			}

			// show the animation
			hologram.ShowAnimation(a.m_animationTimeline, b);

			foreach(var fadeAnimationTarget in m_fadeAnimationTargets)
			{
				fadeAnimationTarget.gameObject.SetActive(true);
				fadeAnimationTarget.StartAnimation(); 
			}

		}
		else
		{
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "No actor defined");
		}
    }

	public void HideMentor()
	{
		foreach(var fadeAnimationTarget in m_fadeAnimationTargets)
		{
			fadeAnimationTarget.DoContinue(true);
		}
	}
}
