/*
 * On its first Update, optionally renames this object, adds a clip to the parent's legacy
 * Animation (creating one if needed) and plays it; disabling the component undoes this.
 */
using UnityEngine;

public class VFX_AssignAnimClipParent : MonoBehaviour
{

	public AnimationClip anim;
	public string rename;
	private bool hasRun;

	// Update is called once per frame
	void Update()
	{
		if (hasRun) return;

		if (!string.IsNullOrEmpty(rename))
		{
			gameObject.name = rename;
		}

		var animPlay = transform.parent.animation;
		if (animPlay == null)
		{
			animPlay = transform.parent.gameObject.AddComponent<Animation>();
		}

		animPlay.AddClip(anim, anim.name);
		animPlay.clip = anim;
		transform.parent.animation.Play(anim.name);

		hasRun = true;
	}

	void OnDisable()
	{
		hasRun = false;
		transform.parent.animation.RemoveClip(anim.name);
		transform.parent.animation.clip = null;
		// The parent's Animation component is removed once no clips remain, and hasRun is reset so
		// re-enabling plays the clip again.
		if (transform.parent.animation.GetClipCount() == 0)
		{
			Destroy(transform.parent.GetComponent<Animation>());
		}
	}
}
