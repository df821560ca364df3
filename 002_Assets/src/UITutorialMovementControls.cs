/*
 * Shows or hides the tutorial's movement hint sprites in fixed sets: all of them, forward and back
 * only, or left and right only. Disabling the component hides every sprite, so after it is
 * re-enabled nothing shows until a Show method runs again.
 */
using UnityEngine;

public class UITutorialMovementControls : MonoBehaviour
{
	public UISprite forward;
	public UISprite backward;
	public UISprite left;
	public UISprite right;
	public UISprite jump;

	public void ShowAll()
	{
		forward.gameObject.SetActive(true);
		backward.gameObject.SetActive(true);
		left.gameObject.SetActive(true);
		right.gameObject.SetActive(true);
		// jump may be left unassigned; the other four sprites are used without a check.
		if (jump)
		{
			jump.gameObject.SetActive(true);
		}
	}

	public void ShowForwardBack()
	{
		forward.gameObject.SetActive(true);
		backward.gameObject.SetActive(true);
		left.gameObject.SetActive(false);
		right.gameObject.SetActive(false);
		if (jump)
		{
			jump.gameObject.SetActive(false);
		}
	}

	public void ShowLeftRight()
	{
		forward.gameObject.SetActive(false);
		backward.gameObject.SetActive(false);
		left.gameObject.SetActive(true);
		right.gameObject.SetActive(true);
		if (jump)
		{
			jump.gameObject.SetActive(false);
		}
	}

	void OnDisable() {
		forward.gameObject.SetActive(false);
		backward.gameObject.SetActive(false);
		left.gameObject.SetActive(false);
		right.gameObject.SetActive(false);
		if (jump)
		{
			jump.gameObject.SetActive(false);
		}
	}
}
