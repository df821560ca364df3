/*
 * Drives the lock-on reticle over the current UI target. Update reads the target info from IGameUI
 * and turns its lock-on value into a 0..1 frame, which is forced onto every child tween through
 * overrideValue. LateUpdate projects the target's centre from the main camera into the UI camera
 * so the reticle follows it. When there is no target, the target is behind the camera, or it is a
 * previous target, the frame eases back to 0; the last case also shows the out-of-range marker.
 */
using UnityEngine;

public class TUUITargetingManagerTime : MonoBehaviour
{
	public GameObject innerReticle;

	public GameObject outerReticle;

	public GameObject outOfRange;

	private TweenAlpha[] tweenAlpha;

	private TweenScale[] tweenScale;

	private TweenRotation[] tweenRotation;

	private TweenPosition[] tweenPosition;

	private TweenColor[] tweenColor;

	private TargetCandidate info;

	private Camera UICamera;

	private bool inFront;

	private float currentFrame;
    private void Start()
	{
		// The tween arrays are collected once from the children here, so tweens added later are
		// not driven.
		this.UICamera = GameObjectExtensions.GetComponentInParents<UICamera>(base.gameObject, true).camera;
		this.tweenAlpha = new TweenAlpha[10];
		this.tweenAlpha = base.gameObject.GetComponentsInChildren<TweenAlpha>();
		this.tweenScale = new TweenScale[10];
		this.tweenScale = base.gameObject.GetComponentsInChildren<TweenScale>();
		this.tweenRotation = new TweenRotation[10];
		this.tweenRotation = base.gameObject.GetComponentsInChildren<TweenRotation>();
		this.tweenPosition = new TweenPosition[10];
		this.tweenPosition = base.gameObject.GetComponentsInChildren<TweenPosition>();
		this.tweenColor = new TweenColor[10];
		this.tweenColor = base.gameObject.GetComponentsInChildren<TweenColor>();
	}

	private void SetTweens(float value, bool increase)
	{
		// With increase false the frame steps at most 0.05 per call toward value, for example from
		// 0.6 to 0 in 12 calls; with increase true it jumps straight to value.
		if (!increase)
		{
			if (this.currentFrame == value)
			{
				return;
			}
			if (value > this.currentFrame)
			{
				this.currentFrame = Mathf.Min(this.currentFrame + 0.05f, value);
			}
			if (value < this.currentFrame)
			{
				this.currentFrame = Mathf.Max(this.currentFrame - 0.05f, value);
			}
		}
		else
		{
			this.currentFrame = value;
		}
		float f = this.currentFrame;
		if (float.IsNaN(f))
		{
			f = 0f;
		}
		// The first scale tween holds the last applied frame, so an unchanged frame skips all the
		// writes below.
		if (this.tweenScale[0] && this.tweenScale[0].overrideValue == f)
		{
			return;
		}
		TweenAlpha[] array = this.tweenAlpha;
		for (int i = 0; i < array.Length; i++)
		{
			TweenAlpha tweenAlpha = array[i];
			tweenAlpha.overrideValue = f;
		}
		TweenScale[] array2 = this.tweenScale;
		for (int j = 0; j < array2.Length; j++)
		{
			TweenScale tweenScale = array2[j];
			tweenScale.overrideValue = f;
		}
		TweenRotation[] array3 = this.tweenRotation;
		for (int k = 0; k < array3.Length; k++)
		{
			TweenRotation tweenRotation = array3[k];
			tweenRotation.overrideValue = f;
		}
		TweenPosition[] array4 = this.tweenPosition;
		for (int l = 0; l < array4.Length; l++)
		{
			TweenPosition tweenPosition = array4[l];
			tweenPosition.overrideValue = f;
		}
		// Colour tweens run only at full lock; any lower frame rewinds and stops them.
		if (f == 1f)
		{
			TweenColor[] array5 = this.tweenColor;
			for (int m = 0; m < array5.Length; m++)
			{
				TweenColor tweenColor = array5[m];
				tweenColor.enabled = true;
			}
		}
		else
		{
			TweenColor[] array6 = this.tweenColor;
			for (int n = 0; n < array6.Length; n++)
			{
				TweenColor tweenColor2 = array6[n];
				tweenColor2.ResetToBeginning();
				tweenColor2.enabled = false;
			}
		}
	}

	private void LateUpdate()
	{
		if (this.info == null || this.info.m_Object == null)
		{
			return;
		}
		Vector3 position = this.info.m_Object.transform.position;
		// m_Centre lifts the tracked point above the target's pivot.
		position = new Vector3(position.x, position.y + this.info.m_Centre, position.z);
		Vector3 vector = Camera.main.WorldToViewportPoint(position);
		// The next Update reads inFront; a point behind the camera has a negative viewport z.
		this.inFront = (vector.z > 0f);
		Vector3 vector2 = this.UICamera.ViewportToWorldPoint(vector);
		base.transform.position = new Vector3(vector2.x, vector2.y, 0f);
	}

	private void Update()
	{
		this.info = IGameUI.GetUITargetInfo();
		if (this.info.m_Object == null || !this.inFront)
		{
			this.outOfRange.SetActive(false);
			this.SetTweens(0f, false);
			return;
		}
		if (this.info.m_IsPreviousTarget)
		{
			this.outOfRange.SetActive(true);
			this.SetTweens(0f, false);
			return;
		}
		float num = this.info.m_LockOnValue;
		bool increase = true;
		// Direction is judged before clamping; for example, lock 1.5 against frame 1 counts as
		// increasing and is then clamped to 1.
		if (num < this.currentFrame)
		{
			increase = false;
		}
		num = ((num <= 1f) ? ((num < 0f) ? 0f : num) : 1f);
		this.SetTweens(num, increase);
		this.outOfRange.SetActive(false);
	}
}
