/*
 * Drives the lifecycle of an NGUI screen through four broadcast events: open, show, hide and
 * close. Every instance receives each event and acts only when it names its own GameObject. When a
 * TUUIRoot loader root exists, Awake moves the screen under it and leaves it inactive, with its
 * tweened panels transparent. Show pushes an input context and plays the open tween group two
 * frames later. Hide pops that context, plays the close group and deactivates the screen, while
 * close destroys it instead. The bShowRequest and animation-started flags are shared by these
 * coroutines, so a later request cancels or skips an earlier one's animation.
 */
using UnityEngine;

public class TUUIScene : MonoBehaviour
{
	/// <summary>
	/// Base for the scene events; gameObject names the target scene and each listener compares it
	/// with its own object.
	/// </summary>
	public class TUUIEvent_SceneEvent : TUUIEvent
	{
		public GameObject gameObject;
		public TUUIEvent_SceneEvent(GameObject obj)
		{
			gameObject = obj;
		}
	}

	public class TUUIEvent_OnOpen : TUUIEvent_SceneEvent
	{
		public TUUIEvent_OnOpen(GameObject obj)
		:
		base(obj)
		{
		}
	}

	public class TUUIEvent_OnClose : TUUIEvent_SceneEvent
	{
		public bool bCloseImmediately;
		public TUUIEvent_OnClose(GameObject obj, bool bSrcCloseImmediately)
		:
		base(obj)
		{
			bCloseImmediately = bSrcCloseImmediately;
		}
	}

	public class TUUIEvent_OnHide : TUUIEvent_SceneEvent
	{
		public bool bCloseImmediately;
		/// <summary>
		/// Leaves bCloseImmediately false, so a hide sent this way plays the close tween group.
		/// </summary>
		public TUUIEvent_OnHide(GameObject obj)
		:
		base(obj)
		{
		}
		public TUUIEvent_OnHide(GameObject obj, bool bSrcCloseImmediately)
		:
		base(obj)
		{
			bCloseImmediately = bSrcCloseImmediately;
		}
	}

	public class TUUIEvent_OnShow : TUUIEvent_SceneEvent
	{
		public TUUIEvent_OnShow(GameObject obj)
		:
		base(obj)
		{
		}
	}

	public bool unlockCursor;
	public InputToAction.InputContext m_InputContext;
	public bool m_LockInputContext;
	/// <summary>
	/// Seconds OnHide and OnClose wait before checking whether to animate; zero or less skips the
	/// wait.
	/// </summary>
	public float hideDelay;
	/// <summary>
	/// Whole seconds waited after starting the close group before deactivating or destroying; with
	/// hideDelay 0.2 and this default of 1, a close event destroys the object about 1.2 s later.
	/// </summary>
	public int destroyDelay = 1;
	public bool doNotClose;
	/// <summary>
	/// Group ids compared with UITweener.tweenGroup by EnableTweeners and PlayTweeners.
	/// </summary>
	public int openTweenerGroup = -1;
	public int closeTweenerGroup = -2;
	/// <summary>
	/// Set by OnShow and cleared by hide and close; each delayed step re-checks it, so the newest
	/// request wins.
	/// </summary>
	private bool bShowRequest;
	private bool bOpenAnimationStarted;
	private bool bHideAnimationStarted;
	private bool m_bCloseImmediately;
	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
		if (TUUIRoot.instance != null && TUUIRoot.instance.loaderRoot != null)
		{
			// Panels carrying a tweener start fully transparent, so nothing shows before the open
			// tween runs.
			UIPanel[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIPanel>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].GetComponent<UITweener>() != null)
				{
					componentsInChildren[i].alpha = 0f;
				}
			}
			base.gameObject.SetActive(false);
			// The UIRoot is looked up before reparenting, because afterwards the search would
			// start under the loader root. The object is moved out before that root is destroyed,
			// so it does not go down with it.
			UIRoot uIRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
			base.transform.parent = TUUIRoot.instance.loaderRoot.transform;
			if (uIRoot != null)
			{
				Object.Destroy(uIRoot.gameObject);
			}
		}
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIEvent_OnOpen>(TUUIEventHandler_TUUIEvent_OnOpen));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIEvent_OnHide>(TUUIEventHandler_TUUIEvent_OnHide));
		EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<TUUIEvent_OnShow>(TUUIEventHandler_TUUIEvent_OnShow));
	}
	private void TUUIEventHandler_TUUIEvent_OnOpen(TUUIEvent_OnOpen a)
	{
		if (a.gameObject == base.gameObject)
		{
			base.gameObject.SetActive(true);
			// OnOpen stops a pending OnClose coroutine, cancelling its delayed destroy.
			OnOpen();
		}
	}
	private void TUUIEventHandler_TUUIEvent_OnClose(TUUIEvent_OnClose a)
	{
		if (a.gameObject == base.gameObject)
		{
			// Input is released here rather than in the coroutine, so it also happens when the
			// object is inactive and destroyed at once.
			InputManager.LockCursor(this);
			if (m_InputContext != InputToAction.InputContext.None)
			{
				InputManager.PopContext(m_InputContext);
				if (m_LockInputContext)
				{
					InputManager.LockContext(InputToAction.InputContext.None, null);
				}
			}
			bShowRequest = false;
			// Coroutines cannot run on an inactive object, so an inactive scene is destroyed
			// directly, without the delay or the close tween.
			if (base.gameObject.activeInHierarchy)
			{
				// Stored in a field because StartCoroutine by name passes no argument; the
				// coroutine copies it on its first step.
				m_bCloseImmediately = a.bCloseImmediately;
				StartCoroutine("OnClose");
				return;
			}
			DestroySelf();
		}
	}
	private void TUUIEventHandler_TUUIEvent_OnHide(TUUIEvent_OnHide a)
	{
		// A scene that is not active in the hierarchy ignores hide requests and keeps its input
		// state.
		if (a.gameObject == base.gameObject && base.gameObject.activeInHierarchy)
		{
			m_bCloseImmediately = a.bCloseImmediately;
			StartCoroutine("OnHide");
		}
	}
	private void TUUIEventHandler_TUUIEvent_OnShow(TUUIEvent_OnShow a)
	{
		if (a.gameObject == base.gameObject)
		{
			// The parent is activated too, because the coroutine needs the object to be active in
			// the hierarchy.
			base.gameObject.transform.parent.gameObject.SetActive(true);
			base.gameObject.SetActive(true);
			StartCoroutine("OnShow");
		}
	}
	private void Start()
	{
		// Without a TUUIRoot, Awake neither moved nor deactivated the scene, so the scene starts
		// its own show sequence.
		if (TUUIRoot.instance == null)
		{
			StartCoroutine("OnShow");
		}
	}
	public void OnOpen()
	{
		StopCoroutine("OnClose");
	}
	private System.Collections.IEnumerator OnShow()
	{
		// Starting a show cancels a running hide, so that hide's deactivate step never runs.
		StopCoroutine("OnHide");
		bShowRequest = true;
		if (unlockCursor)
		{
			InputManager.UnlockCursor(this);
		}
		if (m_InputContext != InputToAction.InputContext.None)
		{
			InputManager.PushContext(m_InputContext);
			if (m_LockInputContext)
			{
				InputManager.LockContext(m_InputContext, unlockCursor ? this : null);
			}
		}
		// The open tween starts two frames later; a close in that window clears bShowRequest, and
		// the tween is skipped. bOpenAnimationStarted stops a second show from replaying it.
		yield return null;
		yield return null;
		if (bShowRequest && !bOpenAnimationStarted)
		{
			bOpenAnimationStarted = true;
			bHideAnimationStarted = false;
			// The close group is disabled, so a close tween that is still running does not fight
			// the open one.
			EnableTweeners(closeTweenerGroup, false);
			PlayTweeners(openTweenerGroup);
		}
		yield break;
	}
	public System.Collections.IEnumerator OnHide()
	{
		// Copied at once because a later hide or close event overwrites the field.
		bool bCloseImmediately = m_bCloseImmediately;
		StopCoroutine("OnShow");
		InputManager.LockCursor(this);
		if (m_InputContext != InputToAction.InputContext.None)
		{
			InputManager.PopContext(m_InputContext);
			if (m_LockInputContext)
			{
				InputManager.LockContext(InputToAction.InputContext.None, null);
			}
		}
		bShowRequest = false;
		if (hideDelay > 0f)
		{
			yield return new WaitForSeconds(hideDelay);
		}
		// A hide with the immediate flag, or one that arrives before the open tween played, skips
		// the close tween and goes straight to deactivation.
		if (!bShowRequest && !bCloseImmediately && bOpenAnimationStarted && !bHideAnimationStarted)
		{
			bOpenAnimationStarted = false;
			bHideAnimationStarted = true;
			EnableTweeners(openTweenerGroup, false);
			PlayTweeners(closeTweenerGroup);
			yield return new WaitForSeconds((float)destroyDelay);
		}
		if (!bShowRequest)
		{
			// Deactivating keeps the object for a later show event, whereas OnClose destroys it.
			base.gameObject.SetActive(false);
		}
		yield break;
	}
	public System.Collections.IEnumerator OnClose()
	{
		bool bCloseImmediately = m_bCloseImmediately;
		StopCoroutine("OnOpen");
		if (hideDelay > 0f)
		{
			yield return new WaitForSeconds(hideDelay);
		}
		// Unlike OnHide, this path neither disables the open group nor sets bHideAnimationStarted,
		// because the object is destroyed afterwards.
		if (!bShowRequest && !bCloseImmediately && bOpenAnimationStarted)
		{
			bOpenAnimationStarted = false;
			PlayTweeners(closeTweenerGroup);
			yield return new WaitForSeconds((float)destroyDelay);
		}
		if (!bShowRequest)
		{
			DestroySelf();
		}
		yield break;
	}
	private void OnDisable()
	{
		// NGUI tweeners animate while enabled, so both groups are switched off on every toggle;
		// only PlayTweeners starts them again.
		EnableTweeners(openTweenerGroup, false);
		EnableTweeners(closeTweenerGroup, false);
	}
	private void OnEnable()
	{
		EnableTweeners(openTweenerGroup, false);
		EnableTweeners(closeTweenerGroup, false);
	}
	private void OnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIEvent_OnOpen>(TUUIEventHandler_TUUIEvent_OnOpen));
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose));
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIEvent_OnHide>(TUUIEventHandler_TUUIEvent_OnHide));
		EventDispatcher.instance.RemoveEventListener(new EventDispatcher.EventDelegate<TUUIEvent_OnShow>(TUUIEventHandler_TUUIEvent_OnShow));
		// Cursor and input release repeats here on every destroy path.
		InputManager.LockCursor(this);
		if (m_InputContext != InputToAction.InputContext.None)
		{
			InputManager.PopContext(m_InputContext);
			if (m_LockInputContext)
			{
				InputManager.LockContext(InputToAction.InputContext.None, null);
			}
		}
	}
	private void EnableTweeners(int a, bool b)
	{
		// GetComponentsInChildren without includeInactive skips tweeners on inactive children.
		UITweener[] componentsInChildren = base.gameObject.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			UITweener uITweener = componentsInChildren[i];
			if (uITweener.tweenGroup == a)
			{
				uITweener.enabled = b;
			}
		}
	}
	protected void PlayTweeners(int a)
	{
		UITweener[] componentsInChildren = base.gameObject.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			UITweener uITweener = componentsInChildren[i];
			if (uITweener.tweenGroup == a)
			{
				// Each matching tweener restarts from its start value, so a replay never continues
				// from a half-finished state.
				uITweener.ResetToBeginning();
				uITweener.PlayForward();
			}
		}
	}
	private void DestroySelf()
	{
		Object.Destroy(base.gameObject);
	}
}
