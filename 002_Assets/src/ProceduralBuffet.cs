/*
 * Gives registered bones short random rotational jolts that overshoot and settle. RegisterBone
 * collects bones by name. InitBuffet starts a random subset at phase 0. LateUpdate runs each
 * active bone through its phases and multiplies the blended Euler offset onto the bone's current
 * localRotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProceduralBuffet
{
	public void RegisterBone(GameObject _Object, string _Name, Vector3 RotationMask, float BlendTime)
	{
		// A name that is not found is silently skipped.
		Transform transform = GameObjectExtensions.FindChildTransformByName(_Object, _Name, true);
		if (transform != null)
		{
			this.m_BuffetBones.Add(new ProceduralBuffet.BuffetInfo(transform, RotationMask, BlendTime));
		}
	}

	public void InitBuffet(float BuffetingIntensity, float Intensity)
	{
		for (int i = 0; i < this.m_BuffetBones.Count; i++)
		{
			// Random.value ranges from 0 to 1 inclusive, so a BuffetingIntensity of 1 or more
			// selects every bone.
			if (UnityEngine.Random.value <= BuffetingIntensity)
			{
				// Gives a strength between half of Intensity and all of it, for example between 5
				// and 10 when Intensity is 10.
				this.m_BuffetBones[i].Init(Intensity * 0.5f + UnityEngine.Random.value * Intensity * 0.5f, 0);
			}
		}
	}

	public void LateUpdate()
	{
		for (int i = 0; i < this.m_BuffetBones.Count; i++)
		{
			ProceduralBuffet.BuffetInfo buffetInfo = this.m_BuffetBones[i];
			if (buffetInfo.m_Active)
			{
				buffetInfo.m_RotationBlend.Update();
				if (buffetInfo.m_RotationBlend.IsFinished())
				{
					// The finished phase's end rotation becomes the next phase's start, because
					// Init copies m_CurrentRotation.
					buffetInfo.m_BlendPhase++;
					// After phase 3 finishes, m_BlendPhase becomes 4 and the bone stops. This
					// frame's offset is still applied below.
					if (buffetInfo.m_BlendPhase >= this.m_BlendPhaseValues.Length)
					{
						buffetInfo.m_Active = false;
					}
					else
					{
						buffetInfo.Init(this.m_BlendPhaseValues[buffetInfo.m_BlendPhase], buffetInfo.m_BlendPhase);
					}
				}
				buffetInfo.m_CurrentRotation = Vector3.Lerp(buffetInfo.m_OriginalRotation, buffetInfo.m_DestinationRotation, buffetInfo.m_RotationBlend.m_CurrentVal);
				buffetInfo.m_Transform.localRotation *= Quaternion.Euler(buffetInfo.m_CurrentRotation);
			}
		}
	}

	/// <summary>
	/// Later phases scale the previous destination, so the target goes D, then -0.4D, then -0.04D,
	/// then 0. Index 0 is never read by LateUpdate.
	/// </summary>
	private float[] m_BlendPhaseValues = new float[]
	{
		1f,
		-0.4f,
		0.1f,
		0f
	};

	public List<ProceduralBuffet.BuffetInfo> m_BuffetBones = new List<ProceduralBuffet.BuffetInfo>();

	[Serializable]
	public class BuffetInfo
	{
		public BuffetInfo(Transform _Transform, Vector3 RotationMask, float BlendTime)
		{
			this.m_Name = _Transform.name;
			this.m_Active = false;
			this.m_BlendPhase = 0;
			this.m_Transform = _Transform;
			this.m_RotationMask = RotationMask;
			this.m_OriginalRotation = (this.m_CurrentRotation = (this.m_DestinationRotation = Vector3.zero));
			this.m_RotationBlend = new Blender(false, false);
			this.m_InitialBlendTime = BlendTime;
		}

		public void Init(float Intensity, int BlendPhase)
		{
			this.m_Active = true;
			this.m_BlendPhase = BlendPhase;
			this.m_OriginalRotation = this.m_CurrentRotation;
			if (BlendPhase >= 1)
			{
				// Each later phase is 1.1 times longer than the one before: T, 1.1T, 1.21T and
				// 1.331T.
				this.m_BlendTime *= 1.1f;
				this.m_DestinationRotation *= Intensity;
			}
			else
			{
				this.m_BlendTime = this.m_InitialBlendTime;
				// A random sign is chosen for each axis, and the mask sets how far that axis may
				// turn.
				this.m_DestinationRotation.x = Intensity * ((UnityEngine.Random.value <= 0.5f) ? (-this.m_RotationMask.x) : this.m_RotationMask.x);
				this.m_DestinationRotation.y = Intensity * ((UnityEngine.Random.value <= 0.5f) ? (-this.m_RotationMask.y) : this.m_RotationMask.y);
				this.m_DestinationRotation.z = Intensity * ((UnityEngine.Random.value <= 0.5f) ? (-this.m_RotationMask.z) : this.m_RotationMask.z);
			}
			// Restarts this phase's 0-to-1 blend weight using the current blend time.
			this.m_RotationBlend.SetInitialAndDest(0f, 1f, this.m_BlendTime, 0f);
		}

		public string m_Name;

		public bool m_Active;

		public int m_BlendPhase;

		public Transform m_Transform;

		public Vector3 m_RotationMask;

		/// <summary>
		/// Euler offsets in degrees, applied relative to whatever rotation the bone already has.
		/// </summary>
		public Vector3 m_OriginalRotation;

		public Vector3 m_CurrentRotation;

		public Vector3 m_DestinationRotation;

		public Blender m_RotationBlend;

		public float m_InitialBlendTime;

		public float m_BlendTime;
	}
}
