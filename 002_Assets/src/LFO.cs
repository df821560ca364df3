/*
 * Produces a low-frequency control value each frame from a phase angle that advances by 2π per
 * period, shaped as sine, sawtooth or triangle, optionally multiplied by another LFO's value, then
 * scaled by the gain and shifted by the offset. Consumers read the last computed value through
 * GetValue.
 */
using UnityEngine;

public class LFO : MonoBehaviour
{
	public enum LFOShape
	{
		SINE,
		SAWTOOTH,
		TRIANGLE
	}

	public LFOShape m_Shape;

	public float m_Period;

	public float m_Gain;

	public float m_DCOffset;

	public LFO m_InputLFO;

	private float m_Period_Last;

	private float m_CurrentPeriod;

	private float m_Value;

	private float m_Angle;

	private void Start()
	{
		m_CurrentPeriod = m_Period;
		m_Period_Last = m_Period;
	}

	public void Update()
	{
		// The period is read only when it has changed since last frame.
		if (m_Period_Last != m_Period)
		{
			m_CurrentPeriod = m_Period;
		}
		switch (m_Shape)
		{
		case LFOShape.SINE:
			m_Value = Mathf.Sin(m_Angle);
			break;
		case LFOShape.SAWTOOTH:
			m_Value = 2f / Mathf.PI * m_Angle;
			break;
		case LFOShape.TRIANGLE:
			if (m_Angle <= Mathf.PI)
			{
				m_Value = 1f / Mathf.PI * m_Angle;
			}
			else
			{
				m_Value = 1f - 1f / Mathf.PI * (m_Angle - Mathf.PI);
			}
			break;
		}
		m_Angle += 2f * Mathf.PI / m_CurrentPeriod * Time.deltaTime;
		if (m_Angle >= 2f * Mathf.PI)
		{
			m_Angle = 0f;
		}
		// Uses the input LFO's value from its most recent Update, which may be this frame or the
		// previous one depending on update order.
		if (m_InputLFO != null)
		{
			m_Value *= m_InputLFO.GetValue();
		}
		m_Value *= m_Gain;
		m_Value += m_DCOffset;
		m_Period_Last = m_Period;
	}

	public LFO GetInput()
	{
		return m_InputLFO;
	}

	public void SetInput(LFO lf)
	{
		m_InputLFO = lf;
	}

	public float GetValue()
	{
		return m_Value;
	}
}
