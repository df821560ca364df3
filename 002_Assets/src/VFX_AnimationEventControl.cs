/*
 * Lets animation events pause and resume every legacy animation state on this object, and lets
 * callers end the effect by killing its enclosing timeline.
 */
using System;
using UnityEngine;

public class VFX_AnimationEventControl : MonoBehaviour
{
	public event Action OnEffectKilled;

	/// <summary>
	/// Once a DoContinue call without pause sets this, later OnWait events no longer stop playback;
	/// OnEnable resets it.
	/// </summary>
	private bool continueSet;

	private Animation anim;

	// Use this for initialization
	void OnEnable()
	{
		continueSet = false;
		anim = GetComponent<Animation>();
		SetAnimSpeed(1f);
	}

	public void OnWait()
	{
		if (!continueSet)
		{
			SetAnimSpeed(0f);
		}
	}

	public void OnKill()
	{
		// A TimelineChild's parent timeline is killed in preference to the nearest Timeline; the
		// event fires either way.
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
		}
		if(null != OnEffectKilled)
		{
			OnEffectKilled.Invoke();
		}
	}

	public void DoContinue(bool pause = false)
	{
		if (!continueSet)
		{
			// With pause true, playback resumes without latching, so the next OnWait stops it
			// again.
			if (!pause)
			{
				continueSet = true;
			}
			SetAnimSpeed(1f);
		}
	}

	private void SetAnimSpeed(float speed)
	{
		if (anim == null)
		{
			return;
		}
		foreach (AnimationState state in anim)
		{
			state.speed = speed;
		}
	}

	public void DisableParticleEmission()
	{
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem ps in particleSystems)
		{
			ps.enableEmission = false;
			ps.SendMessage("OnStop", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void DisableMeshRenderers()
	{
		// Particle renderers are skipped, so only meshes are hidden; unlike
		// DisableParticleEmission, inactive children are not searched here.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			if (!(renderer is ParticleSystemRenderer))
			{
				renderer.enabled = false;
			}
		}
	}

	private void SetAnimTime(float time)
	{
		if (anim == null)
		{
			return;
		}
		foreach (AnimationState state in anim)
		{
			state.time = time;
		}
	}

	public void StartAnimation()
	{
		SetAnimTime(0f);
		SetAnimSpeed(1f);
		anim.Play();
	}
}
