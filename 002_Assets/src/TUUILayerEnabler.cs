/*
 * Every frame, deactivates each active direct child that has no children of its own; this
 * component only ever deactivates children and never reactivates any.
 */
using UnityEngine;

public class TUUILayerEnabler : MonoBehaviour
{
	private void Update()
	{
		for (int i = 0; i < base.gameObject.transform.childCount; i++)
		{
			Transform child = base.gameObject.transform.GetChild(i);
			if (child != null)
			{
				this.AutoEnableLayer(child);
			}
		}
	}

	private void AutoEnableLayer(Transform layer)
	{
		if (layer != null && layer.gameObject.activeSelf && layer.childCount == 0)
		{
			layer.gameObject.SetActive(false);
		}
	}
}
