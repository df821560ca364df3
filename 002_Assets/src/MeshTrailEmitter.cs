/*
 * Runs a particle system by hand as a trail. Each LateUpdate adds to a counter by time or distance
 * moved, emits one particle once it passes one, and steps the simulation. It then shifts all
 * particles back by the frame's movement, so they stay where they were in the world even though
 * the system simulates in local space. The newest particle takes the grandparent's yaw and, with
 * several mesh frames, a seed from a fixed cycle.
 */
using UnityEngine;

public class MeshTrailEmitter : MonoBehaviour
{
	public int meshFrameCount = 1;
	public bool overrideSeed;
	public int overrideSeedValue;
	public float rate = 1f;
	public MeshTrailEmitter.EmissionType emissionType;

	public enum EmissionType 
	{
		Time,
		Distance	
	}

	/// <summary>
	/// GetParticles fills at most this buffer's 64 slots.
	/// </summary>
	private ParticleSystem.Particle[] particleCopy = new ParticleSystem.Particle[64];
	private ParticleSystem m_ParticleSystem;
	private Vector3 worldPosLastFrame = Vector3.zero;
	private float counter;
	private int meshFrame;
	/// <summary>
	/// Row meshFrameCount - 1 gives the seed order, so meshFrameCount 3 cycles seeds 2, 0, 1.
	/// </summary>
	private int[][] randomPatterns = new int[][]
	{
		new int[] { 0 },
		new int[] { 0, 1 },
		new int[] { 2, 0, 1 },
		new int[] { 2, 0, 3, 1 }
	};


	private void Awake()
	{
		m_ParticleSystem = base.GetComponent<ParticleSystem>();
		if (m_ParticleSystem)
		{
			m_ParticleSystem.simulationSpace = ParticleSystemSimulationSpace.Local;
			m_ParticleSystem.enableEmission = false;
		}
		worldPosLastFrame = base.transform.position;
		meshFrame = 0;
		counter = 0f;
	}

	private void ApplyParticleChanges(Vector3 worldPos, bool emitted)
	{
		// worldPos is the frame's movement delta, not a position, turned here into a local
		// direction.
		Vector3 localOffset = base.transform.InverseTransformDirection(worldPos);
		int particles = m_ParticleSystem.GetParticles(this.particleCopy);
		int newestIndex = -1;
		float minAge = 3.40282347E+38f;
		for (int i = 0; i < particles; i++)
		{
			this.particleCopy[i].position = this.particleCopy[i].position - localOffset;
			// lifetime counts down from startLifetime, so the smallest difference marks the
			// particle emitted most recently.
			float age = this.particleCopy[i].startLifetime - this.particleCopy[i].lifetime;
			if (age < minAge)
			{
				minAge = age;
				newestIndex = i;
			}
		}
		if (emitted && newestIndex >= 0)
		{
			this.particleCopy[newestIndex].rotation = base.transform.parent.parent.rotation.eulerAngles.y;
			if (this.meshFrameCount > 1)
			{
				if (this.overrideSeed)
				{
					this.particleCopy[newestIndex].randomSeed = (uint)this.overrideSeedValue;
				}
				else
				{
					this.particleCopy[newestIndex].randomSeed = (uint)this.randomPatterns[this.meshFrameCount - 1][this.meshFrame];
				}
				this.meshFrame = (this.meshFrame + 1) % this.meshFrameCount;
			}
		}
		m_ParticleSystem.SetParticles(this.particleCopy, particles);
	}

	private void LateUpdate()
	{
		bool emitted = false;
		Vector3 position = base.transform.position;
		Vector3 worldPos = position - this.worldPosLastFrame;
		if (this.rate < 0f)
		{
			this.rate = 0f;
		}
		if (this.emissionType == EmissionType.Distance)
		{
			// Rate 2 and 0.3 units moved adds 0.6.
			this.counter += worldPos.magnitude * this.rate;
		}
		else
		{
			this.counter += Time.deltaTime * this.rate;
		}
		if (this.counter > 1f)
		{
			// Any remainder above one is dropped, so at most one particle is emitted per frame and
			// nothing carries over: 1.4 becomes 0.
			this.counter -= 1f;
			if (this.counter > 0f)
			{
				this.counter = 0f;
			}
			m_ParticleSystem.Emit(1);
			emitted = true;
		}
		m_ParticleSystem.Simulate(Time.deltaTime * 1f, false, false);
		this.ApplyParticleChanges(worldPos, emitted);
		this.worldPosLastFrame = position;
	}

	private void OnStop()
	{
		m_ParticleSystem.Play(false);
	}
}
