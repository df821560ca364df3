/*
 * Points the object at a target transform, or failing that an anchor position, and stretches its
 * local z scale to the distance so children along z span the gap. Child renderers stay hidden
 * until the first placement.
 */
using UnityEngine;

public class LookAtAndStretch : VFXTargetBase
{
	public Transform target;
	public PlayerParticleAnchor anchor;
	
	private bool shown = false;
	
	public override Transform Target
	{
		set { target = value; }
	}
	
	void Start () {
		for (int i=0; i<transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.renderer)
			{
				child.renderer.enabled = false;
			}
		}
	}
	
	void LateUpdate () 
	{	
		Vector3 targetPosition;

		if (target)
		{
			targetPosition = target.position;
		}
		else if (anchor)
		{
			targetPosition = anchor.GetPosition();
		}
		else
		{
			return;
		}

		float distance = Vector3.Magnitude(transform.position - targetPosition);

		// A target 5 units away gives a z scale of 5, while x and y are kept.
		Vector3 newScale = new Vector3(transform.localScale.x, transform.localScale.y, distance);
		transform.localScale = newScale;
		transform.LookAt(targetPosition);
		
		// Revealing children only after the first stretch keeps them from showing at their
		// unplaced size.
		if (!shown)
		{
			for (int i=0; i<transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child.renderer)
				{
					child.renderer.enabled = true;
				}
			}
			shown = true;
		}
	}

	public void SetTarget(Transform T)
	{
		target = T;
	}

	public void SetAnchor(PlayerParticleAnchor A)
	{
		anchor = A;
	}
}
