/*
 * Once at Start, sets every Projector under this object, inactive ones included, to an
 * orthographic size of half the object's world X scale; a lossy X scale of 4 gives a size of 2.
 */
using UnityEngine;

public class ProjectorScaleComponent : MonoBehaviour
{
	private void Start()
	{
		Projector[] componentsInChildren = base.GetComponentsInChildren<Projector>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].orthoGraphicSize = base.transform.lossyScale.x / 2f;
		}
	}
}
