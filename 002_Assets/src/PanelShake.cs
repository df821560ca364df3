/*
 * Wobbles a transform between a rest pose (index 0) and a fully displaced pose (index 1). Init
 * starts the shake and Deactivate snaps the transform back on the next LateUpdate. LateUpdate
 * moves a phase angle forward and blends by the absolute sine of that angle, scaled by a decaying
 * m_MaxShake.
 */
using System;
using UnityEngine;

[Serializable]
public class PanelShake
{
	public Transform m_Transform;

	public Vector3[] m_LocalPosition = new Vector3[2];

	public Quaternion[] m_LocalRotation = new Quaternion[2];

	private bool m_Active;

	private bool m_Reset;

	private float m_Velocity;

	private float m_Friction;

	private float m_MaxShake;

	private float m_BounceCount;

	private float m_AngleForSine;

	public static float MAX_VELOCITY = 10000f;

	public void Deactivate()
	{
		this.m_Reset = true;
	}

	public void Init(float MaxShake, float Velocity, int BounceCount, float Friction)
	{
		this.m_Velocity = Velocity;
		this.m_MaxShake = MaxShake;
		this.m_Friction = Friction;
		this.m_Active = true;
		this.m_BounceCount = BounceCount;
	}

	public void LateUpdate()
	{
		// A pending reset wins over an active shake and restores the rest pose.
		if (this.m_Reset)
		{
			this.m_Reset = false;
			this.m_Active = false;
			this.m_Transform.localPosition = this.m_LocalPosition[0];
			this.m_Transform.localRotation = this.m_LocalRotation[0];
		}
		else if (this.m_Active)
		{
			float angleForSine = this.m_AngleForSine;
			this.m_AngleForSine = MathfExt.WrapAngleDegreesSigned(this.m_AngleForSine + this.m_Velocity * Time.deltaTime);
			// The signed wrapped angle changes sign at 0 and at ±180, so each crossing counts as
			// one bounce.
			if (angleForSine * this.m_AngleForSine < 0f)
			{
				this.m_BounceCount -= 1f;
				// Once the free bounces are used up, every later crossing damps the shake. For
				// example, with MaxShake 1 and Friction 0.5, the seventh damped crossing gives
				// about 0.0078, which stops the shake.
				if (this.m_BounceCount <= 0f)
				{
					this.m_MaxShake *= this.m_Friction;
					this.m_Velocity += (PanelShake.MAX_VELOCITY - this.m_Velocity) * MathfExt.FrameCompensatedInterpRate(30f, Time.deltaTime);
					if (this.m_MaxShake < 0.01f)
					{
						this.m_AngleForSine = 0f;
						this.m_Active = false;
					}
				}
			}
			// The factor converts degrees to radians, and the absolute sine keeps the blend weight
			// between 0 and 1.
			float num = Mathf.Abs(Mathf.Sin(this.m_AngleForSine * 0.017453292f)) * Mathf.Clamp01(this.m_MaxShake);
			this.m_Transform.localPosition = Vector3.Lerp(this.m_LocalPosition[0], this.m_LocalPosition[1], num);
			this.m_Transform.localRotation = Quaternion.Lerp(this.m_LocalRotation[0], this.m_LocalRotation[1], num);
		}
	}
}
