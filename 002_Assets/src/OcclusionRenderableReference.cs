using UnityEngine;

[System.Serializable]
public class OcclusionRenderableReference
{
	public string name;					// for debugging
	public GameObject external;			// external object id
	public int instanceID;				// object instance id (can change between editor sessions)
	[System.NonSerialized]				// internal only references do not need serialization
	public int renderCount = 0;			// render count for this reference (if positive they have to be hidden)
	[System.NonSerialized]
	public bool patched;
	/// <summary>
	/// When set, external is a LOD group object, and visibility is toggled through its LODGroup
	/// component rather than a renderer.
	/// </summary>
	public bool lodGroup;				// lod group object hides and shows itself, target is a lod group gameobject with a lodgroup component, and not a mesh renderer

	public static OcclusionRenderableReference Create()
	{
		return new OcclusionRenderableReference();
	}

	public bool RendererEnabled
	{
		get
		{
			// Reading assumes external is set; the setter skips the renderer case when external is
			// null.
			if (lodGroup)	// lodgroup enables based on viewport coverage so this is the only stable way to check
				return external.GetComponent<LODGroup>().enabled;

			return external.renderer.enabled;
		}
		set
		{
			if (lodGroup)
				external.GetComponent<LODGroup>().enabled = value;
			else if (external != null)
				external.renderer.enabled = value;
		}
	}

	public void SetupReadyToUse()
	{
		if (external != null)
		{
			patched = true;
			// An object without its own renderer is treated as a LOD group target.
			lodGroup = external.renderer == null;	// if xxx_LOD gameObject then target is the parent's gameObject lodGroup
		}
	}
}
