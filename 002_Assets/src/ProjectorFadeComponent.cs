/*
 * Fades the alpha of a Projector's material colour over fadeTime seconds by running coroutines.
 * Start gives the projector its own copy of the material, so FadeIn and FadeOut must run after
 * Start. FadeIn moves t from 0 to 1 and FadeOut from 1 back to 0, and both set alpha as the lerp
 * from startAlpha to endAlpha at t.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProjectorFadeComponent : MonoBehaviour
{
	public float startAlpha;

	public float endAlpha;

	public float fadeTime;

	private Projector projector;

	private Material material;

	private void Start()
	{
		this.projector = base.GetComponent<Projector>();
		// Replacing the material with a copy means the alpha changes touch only this projector and
		// not every projector that shares the original asset.
		this.projector.material = new Material(this.projector.material);
		this.material = this.projector.material;
	}

	private void Update()
	{
	}

	public void FadeIn()
	{
		base.StartCoroutine("DoFadeIn");
	}

	private IEnumerator DoFadeIn()
	{
		if (this.projector)
		{
			float t = 0f;
			// With fadeTime 2, rate is 0.5, so t reaches 1 after about two seconds of frames,
			// however long each frame is.
			float rate = 1f / this.fadeTime;
			Color color = this.material.GetColor("_Color");
			while (t < 1f)
			{
				t += UnityEngine.Time.deltaTime * rate;
				// Mathf.Lerp clamps t, so a last step that overshoots 1 still lands exactly on
				// endAlpha.
				color.a = Mathf.Lerp(this.startAlpha, this.endAlpha, t);
				this.material.SetColor("_Color", color);
				yield return null;
			}
		}
		yield break;
	}

	public void FadeOut()
	{
		base.StartCoroutine("DoFadeOut");
	}

	private IEnumerator DoFadeOut()
	{
		if (this.projector)
		{
			float t = 1f;
			float rate = 1f / this.fadeTime;
			Color color = this.material.GetColor("_Color");
			while (t > 0f)
			{
				t -= UnityEngine.Time.deltaTime * rate;
				// Here t counts down, so alpha runs from endAlpha back to startAlpha, and the
				// clamp makes the last frame land on startAlpha.
				color.a = Mathf.Lerp(this.startAlpha, this.endAlpha, t);
				this.projector.material.SetColor("_Color", color);
				yield return null;
			}
		}
		yield break;
	}
}
