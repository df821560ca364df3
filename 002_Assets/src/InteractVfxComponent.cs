/*
 * Ties a visual effect instancer to an interaction trigger. On start it walks up the parent chain
 * to the nearest ContextTrigger and registers itself there. Its own enable state switches the
 * required VisualEffectInstancer on and off.
 */
using UnityEngine;

[RequireComponent(typeof(VisualEffectInstancer))]
public class InteractVfxComponent : MonoBehaviour
{
	// Private member fields
	private VisualEffectInstancer visualEffectInstancer;

	private void Awake()
	{
		visualEffectInstancer = GetComponent<VisualEffectInstancer>();
	}
	
	// Use this for initialization
	void Start () {
		ContextTrigger myCT = null;
		Transform component = transform;
		// The search starts at the parent, so a ContextTrigger on this same object is never found.
		while (component.parent != null) {
			component = component.parent;
			myCT = component.GetComponent<ContextTrigger>();
			if (myCT != null)
				break;
		}
		if (myCT == null) {
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "No context trigger found in parent hierarchy", this);
			return;
		}
		myCT.AddInteractVfx(this);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnEnable()
	{
		visualEffectInstancer.enabled = true;
	}
	
	private void OnDisable()
	{
		visualEffectInstancer.enabled = false;
	}
}
