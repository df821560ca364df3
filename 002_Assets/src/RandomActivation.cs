/*
 * Hides each initially active child at start and re-enables it after a random delay between the
 * minimum and maximum activation times.
 */
using System;
using System.Collections;
using UnityEngine;

public class RandomActivation : MonoBehaviour
{
	public float maximumActivationTime = 1f;
	public float minimumActivationTime;
	public bool independentChildActivation;

	private void Start()
	{
		// One shared delay is used for all children unless independentChildActivation draws a
		// fresh one per child.
		float t = UnityEngine.Random.Range(this.minimumActivationTime, this.maximumActivationTime);
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			GameObject gameObject = child.gameObject;
			// Children already inactive are left alone.
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
				if (this.independentChildActivation)
				{
					t = UnityEngine.Random.Range(this.minimumActivationTime, this.maximumActivationTime);
				}
				base.StartCoroutine(TimedActivation(t, gameObject));
			}
		}
	}

	private IEnumerator TimedActivation(float waitTime, GameObject toActivate)
	{
		yield return new WaitForSeconds(waitTime);
		toActivate.SetActive(true);
		yield break;
	}
}
