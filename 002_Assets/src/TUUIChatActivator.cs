/*
 * Opens and closes the chat input box from the keyboard. Each frame, Update checks whether
 * EnterChat was pressed while the field is unfocused and no other TUUIInput holds UI focus. If so,
 * it may move the chat to the global tab, pushes the FreeMouseMode input context and, at the end
 * of the frame, unlocks the cursor and focuses the field. The submit handlers send stripped text
 * through TUUIChat, and closing the box relocks the cursor and pops contexts. Two dispatcher
 * events toggle a flag that keeps FreeMouseMode on the stack while the selector HUD is active.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using Logging;
using UnityEngine;
using uLink;

/// <summary>
/// Unity adds the popup controller with this component, so the GetComponent fallback in Start finds
/// one.
/// </summary>
[RequireComponent(typeof(TUUIPopupWindowsController))]
public class TUUIChatActivator : UnityEngine.MonoBehaviour
{
	private void Start()
	{
		// Both listeners are registered with this component as owner and are removed again in
		// OnDestroy.
		EventDispatcher.instance.AddEventListener<KellyButtonStatusChangeEvent>(this, new EventDispatcher.EventDelegate<KellyButtonStatusChangeEvent>(this.SelectorHudActive));
		EventDispatcher.instance.AddEventListener<KellyButtonStatusChangeEvent_OFF>(this, new EventDispatcher.EventDelegate<KellyButtonStatusChangeEvent_OFF>(this.SelectorHudInactive));

		this.isSelectorHudActive = false;
		if (this.popupController == null)
		{
			this.popupController = base.GetComponent<TUUIPopupWindowsController>();
		}
	}

	private void Update()
	{
		// The last clause opens chat only when nothing is UI-selected or the selected object has
		// no TUUIInput, so pressing the key inside another text field does not take its focus. The
		// key is checked in both the InGame and the FreeMouseMode contexts.
		if (!this.input.isSelected && (InputManager.IsActionPressed(InputToAction.ActionIndex.EnterChat, InputToAction.Context.InGame) || InputManager.IsActionPressed(InputToAction.ActionIndex.EnterChat, InputToAction.Context.FreeMouseMode)) && (UICamera.selectedObject == null || (UICamera.selectedObject != null && UICamera.selectedObject.GetComponent<TUUIInput>() == null)))
		{
			UICamera.selectedObject = null;
			// The System and Info tabs are switched to Global before typing, and Global is
			// selected again; other tabs are left as they are.
			if (this.windowChat.getCurrentTab() == ChatFilter.tabGlobal || this.windowChat.getCurrentTab() == ChatFilter.tabSystem || this.windowChat.getCurrentTab() == ChatFilter.tabInfo)
			{
				this.windowChat.changeTab(ChatFilter.tabGlobal, false, false);
			}
			string initialText = null;
			// UnSelectInputBoxRoutine pops this context later unless the selector HUD is active.
			InputManager.PushContext(InputToAction.Context.FreeMouseMode);

			// A coroutine cannot start on an inactive GameObject, so focusing is skipped then,
			// although the context push above has already happened.
			if (base.gameObject.activeInHierarchy)
			{
				base.StartCoroutine(this.SelectInputBox(initialText));
			}
		}
	}

	private IEnumerator SelectInputBox(string initialText)
	{
		// Cursor unlock and focus are deferred until after this frame's input and UI updates have
		// run.
		yield return new WaitForEndOfFrame();

		InputManager.UnlockCursor(RegistrySingleton<InputManager>.instance);
		this.input.isSelected = true;
		if (initialText != null)
		{
			this.input.SetHighlightInputOverrideOnce(true);
			this.input.value = initialText;
		}
		yield break;
	}

	private void SelectorHudActive(KellyButtonStatusChangeEvent a)
	{
		this.isSelectorHudActive = true;
	}

	private void SelectorHudInactive(KellyButtonStatusChangeEvent_OFF a)
	{
		this.isSelectorHudActive = false;
	}

	/// <summary>
	/// Fresh delegates are passed here, so removal depends on EventDispatcher matching delegates by target and
	/// method.
	/// </summary>
	private void OnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<KellyButtonStatusChangeEvent>(new EventDispatcher.EventDelegate<KellyButtonStatusChangeEvent>(this.SelectorHudActive));
		EventDispatcher.instance.RemoveEventListener<KellyButtonStatusChangeEvent_OFF>(new EventDispatcher.EventDelegate<KellyButtonStatusChangeEvent_OFF>(this.SelectorHudInactive));
	}

	public void OnSubmit()
	{
		// NGUI markup is stripped before the empty check, so text made only of markup counts as
		// empty and closes the box.
		string rawText = NGUIText.StripSymbols(this.input.value);
		if (!string.IsNullOrEmpty(rawText))
		{
			// The box stays focused after a successful send, and a false return from SendChat
			// closes it; the field is cleared in both cases.
			if (!this.windowChat.SendChat(rawText))
			{
				this.UnSelectInputBox();
			}
			this.input.value = string.Empty;
		}
		else
		{
			this.UnSelectInputBox();
		}
	}

	/// <summary>
	/// Unlike OnSubmit, this never unfocuses: empty text does nothing and the result of SendChat is
	/// ignored.
	/// </summary>
	public void OnSubmitKeepFocus()
	{
		string rawText = NGUIText.StripSymbols(this.input.value);
		if (!string.IsNullOrEmpty(rawText))
		{
			this.windowChat.SendChat(rawText);
			this.input.value = string.Empty;
		}
	}

	private void UnSelectInputBox()
	{
		// Focus drops at once, while the cursor and context changes wait for the end of the frame
		// in the routine.
		this.input.isSelected = false;
		if (base.gameObject.activeInHierarchy)
		{
			base.StartCoroutine(this.UnSelectInputBoxRoutine());
		}
	}

	private IEnumerator UnSelectInputBoxRoutine()
	{
		yield return new WaitForEndOfFrame();
		
		InputManager.LockCursor(RegistrySingleton<InputManager>.instance);
		// Contexts are popped only when they are on top, Chat first and then FreeMouseMode, which
		// stays while isSelectorHudActive is true.
		if (InputManager.CurrentContext() == InputToAction.Context.Chat)
		{
			InputManager.PopContext(InputToAction.Context.Chat);
		}
		if (InputManager.CurrentContext() == InputToAction.Context.FreeMouseMode && !this.isSelectorHudActive)
		{
			InputManager.PopContext(InputToAction.Context.FreeMouseMode);
		}
		yield break;
	}

	private TUUIPopupWindowsController popupController;

	public TUUIInput input;

	public TUUIButton globalChatButton;

	public TUUIButton notificationsButton;

	public TUUIChat windowChat;

	/// <summary>
	/// Set by the Kelly button events and read only when chat closes.
	/// </summary>
	private bool isSelectorHudActive;
}
