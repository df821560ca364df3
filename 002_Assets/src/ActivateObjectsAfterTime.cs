/*
 * Switches the listed objects on when a countdown runs out, and switches them off again on
 * disable; the countdown restarts on each enable.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateObjectsAfterTime : MonoBehaviour
{
	public List<GameObject> m_listToActivate = new List<GameObject>();

	public float m_timeToWait = 1f;

	private float m_timeLeft = -1f;

	public void OnEnable()
	{
		this.m_timeLeft = this.m_timeToWait;
	}

	public void OnDisable()
	{
		foreach (GameObject target in this.m_listToActivate)
		{
			target.SetActive(false);
		}
		this.m_timeLeft = -1f;
	}

	private void Update()
	{
		// A wait of zero or less never starts the countdown, so the list stays off.
		if (this.m_timeLeft > 0f)
		{
			this.m_timeLeft -= Time.deltaTime;
			if (this.m_timeLeft < 0f)
			{
				foreach (GameObject target in this.m_listToActivate)
				{
					target.SetActive(true);
				}
			}
		}
	}
}
