/*
 * Shows proxyName on a label. Once the label and a non-blank name both exist, Update writes the
 * name in upper case with the configured colours, re-anchors the child widgets, and then stops
 * checking. PlayTweens fades the plate in or out, and only a fade-out asks the alpha tween to call
 * EndOfTweens, which deactivates the proxy instance's dynamic elements. DisableTween rewinds the
 * fade and deactivates those elements at once.
 */
using UnityEngine;

public class TUUIAdvancedNPCNameplate : MonoBehaviour
{
	private void Start()
	{
		this.init = false;
	}

	private void Update()
	{
		// Retries each frame until init is set. Example with proxyName "ALPHA": the first pass
		// writes the text and re-anchors, the next pass finds the text equal and sets init, and
		// after that Update does nothing.
		if (!this.init)
		{
			if (!this.nameLabel)
			{
				return;
			}
			if (this.proxyName.IsNullOrWhiteSpace())
			{
				return;
			}
			if (this.nameLabel.text != this.proxyName)
			{
				this.nameLabel.text = this.proxyName.ToUpper();
				this.nameLabel.color = this.nameLabelColour;
				this.nameLabel.effectColor = this.nameLabelOutlineColour;
				// The new text changes the label's size, so the anchored child widgets are
				// recomputed now rather than left at old positions.
				this.UpdateAnchors();
			}
			else
			{
				this.init = true;
			}
		}
	}

	private void UpdateAnchors()
	{
		UIWidget[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget uiwidget in componentsInChildren)
		{
			uiwidget.UpdateAnchors();
		}
	}

	public void PlayTweens(bool fadeIn)
	{
		if (fadeIn)
		{
			// Fading in clears any callback left by an earlier fade-out, so the fade-in does not
			// deactivate the elements when it finishes.
			this.mainAlphaTween.eventReceiver = null;
			this.mainAlphaTween.callWhenFinished = null;
		}
		else
		{
			this.mainAlphaTween.eventReceiver = base.gameObject;
			// The tween reaches EndOfTweens by its name on this GameObject, so renaming that
			// method would stop the deactivation.
			this.mainAlphaTween.callWhenFinished = "EndOfTweens";
		}
		this.mainAlphaTween.Play(fadeIn);
		// A zero delay makes the scale tween start at once, alongside the alpha tween.
		this.lablelScaleTween.delay = 0f;
		this.lablelScaleTween.Play(fadeIn);
	}

	private void EndOfTweens()
	{
		this.proxyInstanceObject.SetDynamicElementsInactive();
	}

	public void DisableTween()
	{
		// Rewinds the alpha tween instead of playing it, then deactivates at once rather than
		// waiting for a callback.
		this.mainAlphaTween.ResetToBeginning();
		this.proxyInstanceObject.SetDynamicElementsInactive();
	}

	[HideInInspector]
	public string proxyName;

	[HideInInspector]
	public GameObject proxyHudObject;

	/// <summary>
	/// Must be set before a fade-out finishes or DisableTween is called, because both use it.
	/// </summary>
	[HideInInspector]
	public TUUIProxyHUDInstance proxyInstanceObject;

	public UILabel nameLabel;

	public Color nameLabelColour;

	public Color nameLabelOutlineColour;

	public TweenAlpha mainAlphaTween;

	public TweenScale lablelScaleTween;

	/// <summary>
	/// Cleared in Start, and set once the label shows proxyName.
	/// </summary>
	private bool init;
}
