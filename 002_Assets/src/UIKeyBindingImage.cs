/*
 * Shows the key bound to an input action, as a sprite, as label text, or both. It refreshes on
 * Start, whenever a scene whose object is named "UIOptions" closes, and on ChangeInput. The close
 * listener added in Start is removed in OnDestroy.
 */
using UnityEngine;

public class UIKeyBindingImage : MonoBehaviour
{
	public UISprite m_sprite;
	public UILabel m_label;
	public bool CapitalizeKeyName;
	[SerializeField]
	private InputToAction.InputContext contextIndex = InputToAction.InputContext.InGame;
	[SerializeField]
	private InputToAction.BindingKeySlot keyIndex;
	[SerializeField]
	private InputToAction.ActionNameFormat keyNameType = InputToAction.ActionNameFormat.Acronym;
	[SerializeField]
	private InputToAction.ActionIndex actionIndex;
	[SerializeField]
	private TextID textID;

	private void Start()
	{
		EventDispatcher.instance.AddEventListener<TUUIScene.TUUIEvent_OnClose>(this, TUUIEventHandler_TUUIEvent_OnClose);
		SetupKey();
	}

	private void OnDestroy()
	{
		EventDispatcher.instance.RemoveEventListener<TUUIScene.TUUIEvent_OnClose>(TUUIEventHandler_TUUIEvent_OnClose);
	}

	private void TUUIEventHandler_TUUIEvent_OnClose(TUUIScene.TUUIEvent_OnClose a_event)
	{
		if (a_event.gameObject.name == "UIOptions")
		{
			SetupKey();
		}
	}

	/// <summary>
	/// With a sprite, the key name comes out of GetKeySpriteName, and a label present as well shows
	/// that same name. With only a label, GetKeyName supplies it. With neither, the name stays
	/// "NULL".
	/// </summary>
	public void SetupKey()
	{
		string keyName = "NULL";
		if (m_sprite != null)
		{
			string spriteName = InputManager.GetKeySpriteName(contextIndex, keyIndex, actionIndex, out keyName, keyNameType);
			m_sprite.spriteName = spriteName;
		}
		else if (m_label != null)
		{
			keyName = InputManager.GetKeyName(contextIndex, keyIndex, actionIndex, keyNameType);
		}
		// ToUpper makes the match case-insensitive. An unassigned key shows as a single space.
		if (keyName.ToUpper() == "UNASSIGNED")
		{
			keyName = " ";
		}
		if (CapitalizeKeyName)
		{
			keyName = keyName.ToUpper();
		}
		// A non-zero textID formats the key name into that localized text.
		if (textID != 0)
		{
			keyName = LocalizedText.New(textID, new object[] { keyName }).GetLocalizedText();
		}
		if (m_label != null)
		{
			m_label.text = keyName;
		}
	}

	public void ChangeInput(InputToAction.ActionIndex a)
	{
		actionIndex = a;
		SetupKey();
	}
}
