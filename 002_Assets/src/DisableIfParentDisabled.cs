/*
 * Deactivates its own GameObject every time this component becomes enabled.
 */
using UnityEngine;

public class DisableIfParentDisabled : MonoBehaviour
{

	public void OnEnable()
	{
		this.gameObject.SetActive(false);
	}
}
