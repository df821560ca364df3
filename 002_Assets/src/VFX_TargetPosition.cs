/*
 * Writes the target's world position into the named vector property on the shared materials of
 * this object's and its children's renderers, inactive included, on enable and every editor frame
 * outside play mode; being shared, every renderer using those materials sees it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VFX_TargetPosition : MonoBehaviour {
	
	public Transform targetPosition;
	
	public string materialProperty;

	void OnEnable () 
	{
		ApplyProperty();
	}

	void Update() 
	{
		if (!Application.isPlaying) 
		{
			ApplyProperty();
		}
	}

	void ApplyProperty()
	{
		if(targetPosition != null)
		{
			var mats = gameObject.GetComponentsInChildren<Renderer>(true);
			
			foreach(var mat in mats)
			{
				foreach(var material in mat.sharedMaterials)
				{
					if(material != null)
					{
						if( material.HasProperty(materialProperty) )
						{
							material.SetVector(materialProperty, targetPosition.position);
						}
					}
				}
			}
		}
	}
}
