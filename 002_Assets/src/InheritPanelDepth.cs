using UnityEngine;

// Use on custom UI GameObjects that require a certain 'depth' or 'z' to be inside another panel containter GameObject
public class InheritPanelDepth : MonoBehaviour 
{
	// Choose whether or not to have this element be on top of all other panels
	[SerializeField]
	private bool shouldDrawInFront = false;

	// Choose whether or not to have this element be on the bottom of somme other panels
	[SerializeField]
	private bool shouldDrawBehind = false;

	/// <summary>
	/// Depth is copied once at Start, so later changes to the parent panel's depth are not
	/// followed.
	/// </summary>
	private void Start () 
	{
		UIPanel attachedPanel = GetComponent<UIPanel>();

		if(attachedPanel == null)
		{
			Debug.LogWarning("Script was asked to inherit the depth of a panel above it, but the script has no panel");
			return;
		}

		Transform parent = this.transform.parent;

		// Can't get a parent panel, this GameObject doesn't have one
		if(parent == null)
		{
			// An object at the root has no parents to search, so it returns silently.
			return;
		}
		
		UIPanel parentPanel = GameObjectExtensions.GetComponentInParents<UIPanel>(this.gameObject, false);

		// If we were not able to find a panel above us, the script can't get a parent panel, this GameObject doesn't have one
		if(parentPanel == null)
		{
			Debug.LogWarning("Script was asked to inherit the depth of a panel above it, but it couldn't find any panels in it's parents");
			return;
		}

		// The logic
		attachedPanel.depth = parentPanel.depth;

		// The depth is offset by one from the parent, for example 5 becomes 6 or 4. Drawing in
		// front wins when both flags are set.
		if(this.shouldDrawInFront)
		{
			attachedPanel.depth++;
		}
		else if(this.shouldDrawBehind)
		{
			attachedPanel.depth--;	
		}
	}	
}
