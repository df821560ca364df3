/*
 * Plays a spawn clip on a legacy Animation component, then either a loop clip or, for one-shot
 * effects, a despawn clip or the spawn clip reversed. Awake registers the clips and OnEnable
 * queues them. Update polls IsFinished each frame and, once it is true, kills the effect or
 * disables the component. DoDespawn ends a looping effect on request, and m_DespawnAnimName tracks
 * which state counts as the ending.
 */
using System;
using Logging;
using UnityEngine;

public class VFX_AnimationSequence : MonoBehaviour
{
	[Flags]
	public enum Flags
	{
		None						= 0x0,
		OneShot						= 0x1,
		ReverseSpawnAsDespawn		= 0x2,
		KillOnFinish				= 0x4,
	}

	public AnimationClip m_SpawnAnim;
	public AnimationClip m_LoopAnim;
	public AnimationClip m_DespawnAnim;
	/// <summary>
	/// Name of the state treated as the ending; it may be the spawn clip itself when that clip is
	/// played in reverse.
	/// </summary>
	private string m_DespawnAnimName;

	private Animation m_Animation;

	public Flags m_Flags;
	private bool IsOneShot
	{
		get
		{
			return (m_Flags & Flags.OneShot) == Flags.OneShot;
		}
	}
	private bool IsReverseDespawn
	{
		get
		{
			return (m_Flags & Flags.ReverseSpawnAsDespawn) == Flags.ReverseSpawnAsDespawn;
		}
	}
	private bool IsKillOnFinish
	{
		get
		{
			return (m_Flags & Flags.KillOnFinish) == Flags.KillOnFinish;
		}
	}

	// Use this for initialization
	void Awake()
	{
		m_Animation = animation;

		if (m_Animation == null)
		{
			m_Animation = gameObject.AddComponent<Animation>();
		}

		if (m_SpawnAnim == null)
		{
			Logger.Error(GameLog.VISUAL_EFFECT, "VFX_AnimationSequence: " + gameObject.name + " - Spawn Anim is null.");
			enabled = false;
			return;
		}
		m_Animation.AddClip(m_SpawnAnim, m_SpawnAnim.name);

		if (m_LoopAnim != null)
		{
			m_Animation.AddClip(m_LoopAnim, m_LoopAnim.name);
			// Non-looping wrap modes are forced to Loop so the queued loop clip keeps playing.
			if (m_Animation[m_LoopAnim.name].wrapMode != WrapMode.Loop && m_Animation[m_LoopAnim.name].wrapMode != WrapMode.PingPong)
			{
				m_Animation[m_LoopAnim.name].wrapMode = WrapMode.Loop;
			}
		}

		if (m_DespawnAnim != null)
		{
			m_Animation.AddClip(m_DespawnAnim, m_DespawnAnim.name);
			m_DespawnAnimName = m_DespawnAnim.name;
		}
	}

	void OnEnable()
	{
		// A reversed spawn left by an earlier DoDespawn is undone here, restoring normal speed and
		// the clip's own wrap mode.
		if (m_DespawnAnimName == m_SpawnAnim.name)
		{
			m_Animation[m_SpawnAnim.name].speed = 1;
			m_Animation[m_SpawnAnim.name].wrapMode = m_SpawnAnim.wrapMode;
			m_DespawnAnimName = m_DespawnAnim != null ? m_DespawnAnim.name : null;
		}
		m_Animation.Stop();
		m_Animation.Play(m_SpawnAnim.name);

		if (IsOneShot)
		{
			if (m_DespawnAnim != null)
			{
				m_DespawnAnimName = m_Animation.PlayQueued(m_DespawnAnim.name, QueueMode.CompleteOthers).name;
			}
			else if (IsReverseDespawn)
			{
				AnimationState reverseSpawn = m_Animation.PlayQueued(m_SpawnAnim.name, QueueMode.CompleteOthers);
				reverseSpawn.speed = -1;
				reverseSpawn.normalizedTime = 1;
				m_DespawnAnimName = reverseSpawn.name;
			}
		}
		else
		{
			if (m_LoopAnim != null)
			{
				m_Animation.PlayQueued(m_LoopAnim.name, QueueMode.CompleteOthers);
			}
		}
		if (!string.IsNullOrEmpty(m_DespawnAnimName))
		{
			// ClampForever keeps the ending state enabled on its last frame, so IsFinished can
			// still read its time.
			m_Animation[m_DespawnAnimName].wrapMode = WrapMode.ClampForever;
		}
	}

	void Update()
	{
		if (IsFinished())
		{
			if (IsKillOnFinish)
			{
				OnKill();
			}
			else
			{
				enabled = false;
			}
		}
	}

	void OnKill()
	{
		TimelineChild c = gameObject.GetComponentInParents<TimelineChild>(true);
		if(c)
		{
			c.parent.Kill();
		}
		else
		{
			Timeline t = gameObject.GetComponentInParents<Timeline>(true);
			if(t)
			{
				t.Kill();
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	private bool IsFinished()
	{
		if (!string.IsNullOrEmpty(m_DespawnAnimName) && m_DespawnAnimName.Trim().Length > 0)
		{
			if (m_Animation[m_DespawnAnimName].enabled)
			{
				// A forward ending is finished at normalizedTime 0.99 or more, and a reversed one
				// at 0.01 or less. Example: a reversed spawn at speed -1 and time 0.005 counts as
				// finished.
				return m_Animation[m_DespawnAnimName].speed > 0 ? m_Animation[m_DespawnAnimName].normalizedTime >= 0.99f : m_Animation[m_DespawnAnimName].normalizedTime <= 0.01f;
			}
			return false;
		}
		else if (m_Animation[m_SpawnAnim.name].enabled && m_Animation[m_SpawnAnim.name].normalizedTime >= 0.99f && IsOneShot && !IsReverseDespawn)
		{
			// With no ending state, only a one-shot effect without reverse despawn can finish,
			// once its spawn clip reaches 0.99.
			return true;
		}
		return false;
	}

	public void DoDespawn()
	{
		if (IsOneShot)
		{
			// One-shot effects end on their own queued clips, so despawn requests are ignored.
			return;
		}

		if (m_DespawnAnimName != null)
		{
			m_Animation.CrossFade(m_DespawnAnimName);
		}
		else if (IsReverseDespawn)
		{
			m_Animation[m_SpawnAnim.name].speed = -1;
			m_DespawnAnimName = m_SpawnAnim.name;
			m_Animation[m_DespawnAnimName].wrapMode = WrapMode.ClampForever;
			// If the spawn clip is still playing, it simply runs backwards from its current point;
			// otherwise it restarts from the end.
			if(!m_Animation[m_DespawnAnimName].enabled)
			{
				m_Animation[m_DespawnAnimName].normalizedTime = 1f;
				m_Animation.CrossFade(m_DespawnAnimName);
			}
		}
	}
}
