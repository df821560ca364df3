/// <summary>
/// Opens shared popup scenes by writing their inputs into TUUIDataStore under fixed keys, then
/// dispatching a TUUIRoot open-scene event with the scene name and layer. Public overloads turn
/// text IDs or localized strings into plain text and pass it to a private worker. The data is
/// written before dispatch, so it is in place when the scene opens. CloseHangar instead dispatches
/// close events for the background and menu layers and then opens the HUD.
/// </summary>
public static class UIPopupHelper
{
	private static void _ShowVideoPopup(string a, string b, bool c)
	{
		TUUIDataStore.instance.SetValue("VideoPopup.VideoName", a);
		TUUIDataStore.instance.SetValue("VideoPopup.Title", b);
		// The localized template is formatted with the title as argument {0}.
		TUUIDataStore.instance.SetValue("VideoPopup.Description", string.Format(TextManager.Text(TextID.UIKnowledgeBaseDeployVideoDescription), b));
		TUUIDataStore.instance.SetValue<bool>("VideoPopup.ShowKBExtras", c);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIVideoPopup", TUUILayer.Popup3, false), true);
	}

	public static void ShowVideoPopup(string a, TextID b, bool c = false)
	{
		ShowVideoPopup(a, TextManager.Text(b), c);
	}

	public static void ShowVideoPopup(string a, string b, bool c = false)
	{
		_ShowVideoPopup(a, b, c);
	}

	private static void _ShowConfirmationBoxOneButton(string a, string b, TUUILayer c)
	{
		TUUIDataStore.instance.SetValue("MessageBox.Text", b);
		TUUIDataStore.instance.SetValue("MessageBox.Title", a);
		// Both click flags are reset on each call, so values left by an earlier box do not carry
		// over.
		TUUIDataStore.instance.SetValue("MessageBox.ConfirmClicked", false);
		TUUIDataStore.instance.SetValue("MessageBox.CancelClicked", false);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIConfirmBoxSingleButton", c, false), true);
	}

	public static void ShowConfirmationBoxOneButton(string a, string b, TUUILayer c = TUUILayer.Popup3)
	{
		_ShowConfirmationBoxOneButton(a, b, c);
	}

	private static void _ShowConfirmationBoxTwoButton(string a, string b, TUUILayer c)
	{
		TUUIDataStore.instance.SetValue("MessageBox.Text", b);
		TUUIDataStore.instance.SetValue("MessageBox.Title", a);
		TUUIDataStore.instance.SetValue("MessageBox.ConfirmClicked", false);
		TUUIDataStore.instance.SetValue("MessageBox.CancelClicked", false);
		// Uses the same keys as the one-button box; only the scene name differs.
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UICOverwritePopup", c, false), true);
	}

	public static void ShowConfirmationBoxTwoButton(string a, string b, TUUILayer c = TUUILayer.Popup3)
	{
		_ShowConfirmationBoxTwoButton(a, b, c);
	}

	private static void _ShowMessageBox(string a)
	{
		// Uses MessageBox.MainText, which is a different key from the MessageBox.Text used by the
		// confirmation boxes.
		TUUIDataStore.instance.SetValue("MessageBox.MainText", a);
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIMessageBox", TUUILayer.Popup3, false), true);
	}

	public static void ShowMessageBox(string a)
	{
		// Raw strings may not be localized, so this overload logs a warning; the TextID and LocalizedString
		// overloads do not.
		Logging.Logger.Warning(UILog.INTERNAL, "Localization: ShowMessageBox: '" + a + "'\n May not be localized");
		_ShowMessageBox(a);
	}

	public static void ShowMessageBox(LocalizedString a)
	{
		_ShowMessageBox(a.GetLocalizedText());
	}

	public static void ShowMessageBox(TextID a)
	{
		_ShowMessageBox(TextManager.Text(a));
	}

	public static void CloseHangar()
	{
		// Background and Menu0 to Menu3 are closed in this order before the HUD opens on HUD0.
		TUUILayer[] array = new TUUILayer[]
		{
			TUUILayer.Background,
			TUUILayer.Menu0,
			TUUILayer.Menu1,
			TUUILayer.Menu2,
			TUUILayer.Menu3
		};
		for (int i = 0; i < array.Length; i++)
		{
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseLayer(array[i], false), true);
		}
		EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIHud", TUUILayer.HUD0, false), true);
		IGameUI.OpenPlayerWaiting();
		TutorialSequence.OpenTutorialUI();
	}
}
