/*
 * Builds an editable key-binding list from keyBindingTable and records the player's edits until
 * they are applied. Each entry's state lives in DataStore under "KeyBindings.<name>.<property>",
 * where UI widgets read it. Clicking an entry starts capture, and Update reads a single key or
 * mouse input. ValidateKey looks for other commands in the same context already using that input
 * and either records the change or asks for confirmation. Commands whose input was taken are put
 * in emptyKeys. Apply is refused while emptyKeys has entries; otherwise it saves changedKeys to
 * InputManager and reloads the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jboy;
using Logging;
using UnityEngine;

public class UIKeyBindings : MonoBehaviour
{
    public GameObject KeyBindingPanel;
    public GameObject KeyBindingGroupPrefab;
    public GameObject KeyBindingEntryPrefab;
    public KeyBindingTable keyBindingTable;
    public UIScrollBar scrollBar;
    /// <summary>
    /// Vertical cursor for placing rows; it starts at 0 and only decreases as headers, entries and
    /// separators are added.
    /// </summary>
    private float m_keyBindingCurrentY;
    public float groupHeight = 50;
    public float entryHeight = 50;
    public float separatorHeight = 25;

    /// <summary>
    /// Action name ("Context.Action" or "Context.Slot") of the entry being edited, or empty when no
    /// entry is selected.
    /// </summary>
    private string selectedAction;
    private bool _waitingForKey;
    /// <summary>
    /// The key held when input was captured; while it is not None, new captures are blocked until
    /// LateUpdate sees the key released.
    /// </summary>
    private KeyCode _ignoreKeyRelease;

    /// <summary>
    /// Setting either this or IgnoreKeyRelease republishes the combined flag and disables scrolling
    /// while a capture is running or its key is still held.
    /// </summary>
    private bool WaitingForKey
    {
        get { return _waitingForKey; }
        set
        {
            _waitingForKey = value;
            DataStore.instance.SetValue("KeyBindings.WaitingForKey",
                                        ((_waitingForKey || IgnoreKeyRelease != KeyCode.None) ? true : false));
            KeyBindingPanel.GetComponent<UIScrollView>().enabled =
                ((_waitingForKey || IgnoreKeyRelease != KeyCode.None) ? false : true);
        }
    }

    private KeyCode IgnoreKeyRelease
    {
        get { return _ignoreKeyRelease; }
        set
        {
            _ignoreKeyRelease = value;
            DataStore.instance.SetValue("KeyBindings.WaitingForKey",
                                        ((_waitingForKey || IgnoreKeyRelease != KeyCode.None) ? true : false));
            KeyBindingPanel.GetComponent<UIScrollView>().enabled =
                ((_waitingForKey || IgnoreKeyRelease != KeyCode.None) ? false : true);
        }
    }

    /// <summary>
    /// Set while a confirmation box is open; it blocks both key capture in Update and new entry
    /// clicks.
    /// </summary>
    public bool waitingForConfirmation;

    private void Awake()
    {
        // Building rows in Awake lets the coroutines place every row during the first frame,
        // before any Start runs.
        InitKeyBindings();
    }

    private void Start()
    {
        EventDispatcher.instance.AddEventListener<TFAwayFromKeyboard>(this, new EventDispatcher.EventDelegate<TFAwayFromKeyboard>(OnAwayFromKeyboard));
        // The previous carousel-key flag is stored here and restored in OnDestroy, so carousel
        // keys stay disabled only while this component exists.
        oldHangarCarouselState = DataStore.instance.GetValue<bool>("Hangar.DisableCarouselKeys");
        DataStore.instance.SetValue("Hangar.DisableCarouselKeys", true);
        UpdateSelectKeyMessage();
	}

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<TFAwayFromKeyboard>(new EventDispatcher.EventDelegate<TFAwayFromKeyboard>(OnAwayFromKeyboard));
        DataStore.instance.SetValue("Hangar.DisableCarouselKeys", oldHangarCarouselState);
    }

    /// <summary>
    /// Lays out a header per group, a separator before every group except the first, and one entry
    /// per command. With the default heights, the first header sits at 0 and its two entries at -50
    /// and -100. The separator then moves the cursor to -175 for the next header.
    /// </summary>
    private void InitKeyBindings()
    {
        bool firstGroup = true;
        foreach (var group in keyBindingTable.groups)
        {
            if (firstGroup)
            {
                firstGroup = false;
            }
            else
            {
                AddSeparator();
            }
            AddKeyBindingGroup(group);
            foreach (var command in group.entries)
            {
                // StartCoroutine runs AddKeyBinding up to its first yield immediately, so every
                // row is positioned before the scrollbars are updated below.
                StartCoroutine(AddKeyBinding(group, command));
            }
        }
        KeyBindingPanel.GetComponent<UIScrollView>().UpdateScrollbars(true);
        scrollBar.value = 0;
    }

    private void AddKeyBindingGroup(KeyBindingGroup group)
    {
        GameObject newSep = NGUITools.AddChild(KeyBindingPanel, KeyBindingGroupPrefab);
        // The header object is named by groupName, and that same name is the key its Title is
        // stored under.
        newSep.name = group.groupName;
        newSep.transform.localPosition = new Vector2(0, m_keyBindingCurrentY);
        m_keyBindingCurrentY -= groupHeight;
        SetProperty(group.groupName, "Title", TextManager.Text(group.groupText));
    }

    /// <summary>
    /// Creates one entry row and publishes its data. Per-entry values (Function, ActionName) are
    /// keyed by "&lt;groupName&gt;.&lt;slot or action&gt;", which is also the row object's name.
    /// Per-action values (Key, Selected, Empty) are keyed by the action name, so
    /// OnKeyBindingButtonClick can go from a row's name to its action.
    /// </summary>
    private IEnumerator AddKeyBinding(KeyBindingGroup group, KeyBindingCommand command)
    {
        string actionName = GetActionName(command.contextIndex, command.keyIndex, command.actionIndex);
        string entryName = group.groupName + "." + ((command.keyIndex == InputToAction.BindingKeySlot.action) ? command.actionIndex.ToString() : command.keyIndex.ToString());
        string keyName = InputManager.GetKeyName(command.contextIndex, command.keyIndex, command.actionIndex, InputToAction.ActionNameFormat.FullName);

        GameObject newBinding = NGUITools.AddChild(KeyBindingPanel, KeyBindingEntryPrefab);
        newBinding.name = entryName;
        newBinding.transform.localPosition = new Vector2(0, m_keyBindingCurrentY);
        m_keyBindingCurrentY -= entryHeight;
        UILabel functionLabel = newBinding.transform.Find("Function").GetComponent<UILabel>();
        functionLabel.text = TextManager.Text(command.commandText);
        UILabel buttonLabel = newBinding.transform.Find("Button/Key").GetComponent<UILabel>();
        buttonLabel.text = keyName;
        UIDragScrollView dragScrollView = newBinding.transform.Find("Button").GetComponent<UIDragScrollView>();
        dragScrollView.scrollView = GetComponent<UIScrollView>();

        // Wait for next frame to update DataStores. Otherwise BindingsGrid (created from an event) will be updated with the old value (which breaks TwoButtonMessageBox).
        yield return null;

        // The prefab's data-store bindings contain an "<ActionName>" placeholder that is replaced
        // here, so each row's widgets read this action's Key, Selected and Empty values.
        TUUIDataStoreBaseValue[] dataStoreBaseValues = newBinding.GetComponents<TUUIDataStoreBaseValue>();
        for (int i = 0; i < dataStoreBaseValues.Length; i++)
        {
            TUUIDataStoreBaseValue dataStoreBaseValue = dataStoreBaseValues[i];
            dataStoreBaseValue.path = dataStoreBaseValue.path.Replace("<ActionName>", actionName);
        }

        TUUIButtonMessage[] messageButtons = newBinding.GetComponentsInChildren<TUUIButtonMessage>();
        for (int i = 0; i < messageButtons.Length; i++)
        {
            TUUIButtonMessage messageButton = messageButtons[i];
            // Buttons with no explicit target send their messages to the panel.
            if (messageButton.target == null)
            {
                messageButton.target = KeyBindingPanel;
            }
        }

        // Function is read later by FindFunctionName to name the commands in a conflict message.
        SetProperty(entryName, "Function", TextManager.Text(command.commandText));
        SetProperty(actionName, "Key", keyName);
        SetProperty(actionName, "Selected", false);
        SetProperty(actionName, "Empty", false);
        SetProperty(entryName, "ActionName", actionName);
    }

    private void SetProperty<T>(string itemName, string propertyName, T value)
    {
        DataStore.instance.SetValue("KeyBindings." + itemName + "." + propertyName, value);
    }

    private T GetProperty<T>(string itemName, string propertyName)
    {
        return DataStore.instance.GetValue<T>("KeyBindings." + itemName + "." + propertyName);
    }

    private void AddSeparator()
    {
        // A separator only shifts the cursor; no object is created for it.
        m_keyBindingCurrentY -= separatorHeight;
    }

    /// <summary>
    /// Refreshes every row's key text from InputManager after saving or resetting. Group headers
    /// have no ActionName value, so the whitespace check skips them.
    /// </summary>
    private void ReloadKeyBindings()
    {
        for (int i = 0; i < KeyBindingPanel.transform.childCount; i++)
        {
            GameObject entry = KeyBindingPanel.transform.GetChild(i).gameObject;
            string action = GetProperty<string>(entry.name, "ActionName");
            if (!string.IsNullOrWhiteSpace(action))
            {
                SetProperty(action, "Key", InputManager.GetKeyName(GetKeyChangeFromActionName(action), true, InputToAction.ActionNameFormat.FullName));
                SetProperty(action, "Selected", false);
                SetProperty(action, "Empty", false);
            }
        }
        UpdateSelectKeyMessage();
    }

    private string GetActionName(InputToAction.DefinitionReference keyChange)
    {
        return GetActionName(keyChange.contextIndex, keyChange.keyIndex, keyChange.actionIndex);
    }

    /// <summary>
    /// For the action slot the second part is the action; for any other slot it is the slot itself.
    /// For example, context C, slot action and action A give "C.A", while context C and slot S give
    /// "C.S".
    /// </summary>
    private string GetActionName(InputToAction.InputContext context, InputToAction.BindingKeySlot key, InputToAction.ActionIndex action)
    {
        return context.ToString() + "." + ((key == InputToAction.BindingKeySlot.action) ? action.ToString() : key.ToString());
    }

    /// <summary>
    /// Parses a name produced by GetActionName back into a reference with no key or mouse input. A
    /// name without exactly two dot-separated parts is logged and yields a default reference. An
    /// unknown context name makes Enum.Parse throw.
    /// </summary>
    private InputToAction.DefinitionReference GetKeyChangeFromActionName(string actionName)
    {
        string[] actionParams = actionName.Split('.');
        if (actionParams.Length != 2)
        {
            Logging.Logger.ErrorFormat(UILog.OPTIONS, "GetKeyChangeFromActionName - actionName is invalid - {0}", actionName);
            return new InputToAction.DefinitionReference();
        }
        InputToAction.DefinitionReference keyChange = new InputToAction.DefinitionReference();
        keyChange.contextIndex = (InputToAction.InputContext)Enum.Parse(typeof(InputToAction.InputContext), actionParams[0]);
        keyChange.keyIndex = InputToAction.BindingKeySlot.action;
        keyChange.actionIndex = InputToAction.ActionIndex.None;
        // The second part is tried as a slot name first, so a name that exists in both enums
        // resolves to the slot, with actionIndex left None.
        if (Enum.IsDefined(typeof(InputToAction.BindingKeySlot), actionParams[1]))
        {
            keyChange.keyIndex = (InputToAction.BindingKeySlot)Enum.Parse(typeof(InputToAction.BindingKeySlot), actionParams[1]);
        }
        else
        {
            keyChange.actionIndex = (InputToAction.ActionIndex)Enum.Parse(typeof(InputToAction.ActionIndex), actionParams[1]);
        }
        return keyChange;
    }

    /// <summary>
    /// Pending bindings chosen by the player that have not yet been saved, with at most one per
    /// command.
    /// </summary>
    private List<InputToAction.DefinitionReference> changedKeys = new List<InputToAction.DefinitionReference>();
    /// <summary>
    /// Commands whose input was given to another command after confirmation; they must be
    /// reassigned before Apply is allowed.
    /// </summary>
    private List<InputToAction.DefinitionReference> emptyKeys = new List<InputToAction.DefinitionReference>();

    /// <summary>
    /// Finds the row whose ActionName matches and returns its Function text, or an empty string
    /// when no row matches.
    /// </summary>
    private string FindFunctionName(InputToAction.DefinitionReference keyChange)
    {
        string actionName = GetActionName(keyChange);
        for (int i = 0; i < KeyBindingPanel.transform.childCount; i++)
        {
            GameObject entry = KeyBindingPanel.transform.GetChild(i).gameObject;
            string action = GetProperty<string>(entry.name, "ActionName");
            if (action == actionName)
            {
                return GetProperty<string>(entry.name, "Function");
            }
        }
        return string.Empty;
    }

    public void OnKeyBindingButtonClick(GameObject button)
    {
        // Only one edit at a time: clicks are ignored during capture, during a confirmation box,
        // or while the last captured key is still held.
        if (WaitingForKey || waitingForConfirmation || IgnoreKeyRelease != KeyCode.None)
        {
            return;
        }
        // The clicked object's name is an entry name, which is how its action name is found.
        selectedAction = GetProperty<string>(button.name, "ActionName");
        SetProperty(selectedAction, "Selected", true);
        SetProperty(selectedAction, "Empty", false);
        // The current text is kept in OldKey so a cancel or no-op capture can restore it in
        // ResetKey.
        SetProperty(selectedAction, "OldKey", GetProperty<string>(selectedAction, "Key"));
        SetProperty(selectedAction, "Key", string.Empty);
        WaitingForKey = true;
        UpdateSelectKeyMessage();
    }

    void LateUpdate()
    {
        // Releasing the captured key ends the hold, which re-enables scrolling and entry clicks.
        if (IgnoreKeyRelease != KeyCode.None && !Input.GetKey(IgnoreKeyRelease))
        {
            IgnoreKeyRelease = KeyCode.None;
        }
    }

    private void OnAwayFromKeyboard(TFAwayFromKeyboard evt)
    {
        // Leaving the keyboard during a capture is treated like pressing Escape, which cancels the
        // edit.
        if (WaitingForKey)
        {
            List<KeyCode> keys = new List<KeyCode>();
            keys.Add(KeyCode.Escape);
            ValidateKey(new List<InputToAction.MouseAction>(), keys);
        }
    }

    private void Update()
    {
        if (WaitingForKey && !waitingForConfirmation)
        {
            // The scroll wheel is checked separately because it produces no KeyCode that
            // anyKeyDown would report.
            if (Input.anyKeyDown || Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                List<KeyCode> keys = new List<KeyCode>();
                List<InputToAction.MouseAction> mouseActions = new List<InputToAction.MouseAction>();
                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                    mouseActions.Add(InputToAction.MouseAction.MouseWheelUp);
                else if (Input.GetAxis("Mouse ScrollWheel") < 0)
                    mouseActions.Add(InputToAction.MouseAction.MouseWheelDown);

                // Every held KeyCode is collected, and the three mouse buttons become mouse
                // actions instead of keys.
                foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                {
                    if (Input.GetKey(key))
                    {
                        // With several keys held, the last one found is the one whose release is
                        // waited for.
                        IgnoreKeyRelease = key;
                        switch (key)
                        {
                            case KeyCode.Mouse0 : mouseActions.Add(InputToAction.MouseAction.LeftMouseButton); break;
                            case KeyCode.Mouse1 : mouseActions.Add(InputToAction.MouseAction.RightMouseButton); break;
                            case KeyCode.Mouse2 : mouseActions.Add(InputToAction.MouseAction.MiddleMouseButton); break;
                            default : keys.Add(key); break;
                        }
                    }
                }
                // Only a single input is accepted. Holding two keys, or turning the wheel while a
                // key is held, gives a count of 2 and is ignored while capture continues.
                if (mouseActions.Count + keys.Count == 1)
                {
                    ValidateKey(mouseActions, keys);
                }
                else
                {
                    // The capture stays active, so the hold is dropped to let scrolling and the
                    // next press through.
                    IgnoreKeyRelease = KeyCode.None;
                }
            }
        }
    }

    /// <summary>
    /// Decides what happens to the input captured for selectedAction. It collects the commands in
    /// the same context that already use that input, drops those that cannot conflict, and then
    /// records the change, reverts it, or asks the player to confirm. A mouse action takes
    /// precedence over a key, but Update passes exactly one input in total.
    /// </summary>
    private void ValidateKey(List<InputToAction.MouseAction> mouseActions, List<KeyCode> keys)
    {
        InputToAction.DefinitionReference selectedNewKeyChange = GetKeyChangeFromActionName(selectedAction);
        InputToAction.DefinitionReference selectedKeyChange = null;
        List<InputToAction.DefinitionReference> keyChangesList = new List<InputToAction.DefinitionReference>();

        if (mouseActions.Count > 0)
        {
            InputToAction.MouseAction mouseAction = mouseActions[0];
            selectedKeyChange = new InputToAction.DefinitionReference(selectedNewKeyChange.contextIndex, selectedNewKeyChange.keyIndex, selectedNewKeyChange.actionIndex, KeyCode.None, mouseAction);
            // Conflicts are looked up in InputManager's saved bindings, so pending and emptied
            // edits are adjusted below.
            keyChangesList = InputManager.GetActionsFromMouseAction(selectedNewKeyChange.contextIndex, mouseActions[0]).ToList();
        }
        else if (keys.Count > 0)
        {
            selectedKeyChange = new InputToAction.DefinitionReference(selectedNewKeyChange.contextIndex, selectedNewKeyChange.keyIndex, selectedNewKeyChange.actionIndex, keys[0], InputToAction.MouseAction.None);
            // Cancel Key Binding (key = escape)
            if (keys[0] == KeyCode.Escape)
            {
                ResetKey(selectedKeyChange);
                WaitingForKey = false;
                return;
            }
            keyChangesList = InputManager.GetActionsFromKey(selectedNewKeyChange.contextIndex, keys[0]).ToList();;
        }

        // Filter Key Bindings that doesn't get to be validated (e.g. Escape key)
        foreach (ActionCommand hiddenCommand in keyBindingTable.hiddenCommands)
        {
            keyChangesList.RemoveAll(x => x.contextIndex == hiddenCommand.contextIndex && x.keyIndex == InputToAction.BindingKeySlot.action && x.actionIndex == hiddenCommand.actionIndex);
        }

        // Remove Duplicates within keyChangesList that are already in changedKeys
        foreach (InputToAction.DefinitionReference changedKey in changedKeys)
        {
            // A command with a pending change no longer uses its saved input, so it is removed. It
            // is added back only when its pending input equals the captured one.
            keyChangesList.RemoveAll(x => x.HasSameCommand(changedKey));
            if (changedKey.HasSameKey(selectedKeyChange))
            {
                keyChangesList.Add(changedKey);
            }
        }
        
        // Remove Duplicates within keyChangesList that are already in emptyKeys
        foreach (InputToAction.DefinitionReference emptyKey in emptyKeys)
        {
            // Emptied commands have lost their input, so they cannot conflict.
            keyChangesList.RemoveAll(x => x.HasSameCommand(emptyKey));
        }

        // Special Workaround to filter grouped connected actions shown as empty on the table, but triggering availability of grouped actions
        if (selectedKeyChange.keyIndex == InputToAction.BindingKeySlot.action)
        {
            // A bot-group action may share input with vehicle-group actions and the reverse, so
            // conflicts with the other group are dropped.
            if (keyBindingTable.groupedCommands.botGroup.Any(x => x.contextIndex == selectedKeyChange.contextIndex && x.actionIndex == selectedKeyChange.actionIndex))
            {
                foreach (ActionCommand groupedCommand in keyBindingTable.groupedCommands.vehicleGroup)
                {
                    keyChangesList.RemoveAll((x) => { return x.contextIndex == groupedCommand.contextIndex && x.actionIndex == groupedCommand.actionIndex; });
                }
            } else if (keyBindingTable.groupedCommands.vehicleGroup.Any(x => x.contextIndex == selectedKeyChange.contextIndex && x.actionIndex == selectedKeyChange.actionIndex))
            {
                foreach (ActionCommand groupedCommand in keyBindingTable.groupedCommands.botGroup)
                {
                    keyChangesList.RemoveAll((x) => { return x.contextIndex == groupedCommand.contextIndex && x.actionIndex == groupedCommand.actionIndex; });
                }
            }
        } 
        
        if (keyChangesList.Count == 0)
        {
            // WaitingForKey is cleared before ChangeKey so the UpdateSelectKeyMessage call inside
            // it sees that capture has ended.
            WaitingForKey = false;
            ChangeKey(selectedKeyChange);
        }
        else
        {
            // The selected command itself can appear among the conflicts. If nothing else remains,
            // the row reverts instead of recording a change.
            keyChangesList.Remove(selectedKeyChange);
            // This could happen for example with the modifier keys alone
            if (keyChangesList.Count == 0)
            {
                WaitingForKey = false;
                ResetKey(selectedKeyChange);
                return;
            }
            // Conflicts with other commands remain, so the player must confirm taking the input
            // away from them.
            StartCoroutine(ValidateKeyConfirmBox(selectedKeyChange, keyChangesList));
        }
    }

    /// <summary>
    /// Shows a two-button box and waits for the answer. Confirm empties every conflicting command
    /// and records the new binding; cancel reverts the row. WaitingForKey stays set until the
    /// answer arrives.
    /// </summary>
    private IEnumerator ValidateKeyConfirmBox(InputToAction.DefinitionReference selectedKeyChange, List<InputToAction.DefinitionReference> keyChangesList)
    {
        waitingForConfirmation = true;

        // Only the first conflict is named in the message, although confirming empties all of
        // them.
        string newFunctionName = FindFunctionName(keyChangesList[0]);
        string oldFunctionName = FindFunctionName(selectedKeyChange);
        string confirmMessage = LocalizedString.New(TextID.OptionsKeyAlreadyAssigned, newFunctionName, oldFunctionName).GetLocalizedText();

        UIPopupHelper.ShowConfirmationBoxTwoButton(
            TextManager.Text(TextID.OptionsConfirmBoxTitle),
            confirmMessage,
            TUUILayer.OptionsPopup);

        // The box reports its result through DataStore flags, which are polled once per frame.
        while (!DataStore.instance.GetValue<bool>("MessageBox.CancelClicked") &&
               !DataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            yield return null;
        }

        if (DataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            EmptyKeys(keyChangesList.ToArray());
            ChangeKey(selectedKeyChange);
        }
        else
        {
            ResetKey(selectedKeyChange);
        }

        WaitingForKey = false;
        waitingForConfirmation = false;
    }

    /// <summary>
    /// Records a pending binding, replacing any earlier pending or emptied state for the same
    /// command. It then shows the new key name and clears the selection.
    /// </summary>
    private void ChangeKey(InputToAction.DefinitionReference keyChange)
    {
        emptyKeys.RemoveAll(x => x.HasSameCommand(keyChange));
        changedKeys.RemoveAll(x => x.HasSameCommand(keyChange));
        changedKeys.Add(keyChange);
        string actionName = GetActionName(keyChange);
        string newKeyName = InputManager.GetKeyName(keyChange, false, InputToAction.ActionNameFormat.FullName);
        SetProperty(actionName, "Key", newKeyName);
        SetProperty(actionName, "Empty", false);
        // Selected is cleared on selectedAction, not on the action name of keyChange.
        SetProperty(selectedAction, "Selected", false);
        selectedAction = string.Empty;
        UpdateSelectKeyMessage();
    }

    /// <summary>
    /// Restores a row without recording a change. A command in emptyKeys stays blank and marked
    /// empty; otherwise its saved OldKey text is shown again.
    /// </summary>
    private void ResetKey(InputToAction.DefinitionReference keyChange)
    {
        string actionName = GetActionName(keyChange);
        SetProperty(actionName, "Key", IsKeyEmpty(keyChange) ? string.Empty : GetProperty<string>(actionName, "OldKey"));
        SetProperty(actionName, "Empty", IsKeyEmpty(keyChange));
        SetProperty(selectedAction, "Selected", false);
        selectedAction = string.Empty;
        UpdateSelectKeyMessage();
    }

    /// <summary>
    /// Membership is tested by command, not by input, so any binding for the same command counts.
    /// </summary>
    private bool IsKeyEmpty(InputToAction.DefinitionReference keyChange)
    {
        return emptyKeys.Any((x) => x.HasSameCommand(keyChange));
    }

    /// <summary>
    /// Blanks each conflicting command's row and drops any pending change for it. Its key text is
    /// kept in OldKey before it is cleared.
    /// </summary>
    private void EmptyKeys(InputToAction.DefinitionReference[] keyChanges)
    {
        foreach (InputToAction.DefinitionReference keyChange in keyChanges)
        {
            emptyKeys.Add(keyChange);
            changedKeys.Remove(keyChange);
            string actionName = GetActionName(keyChange);
            SetProperty(actionName, "OldKey", GetProperty<string>(actionName, "Key"));
            SetProperty(actionName, "Key", string.Empty);
            SetProperty(actionName, "Empty", true);
        }
    }

    /// <summary>
    /// Capture takes priority over the unassigned-keys warning; with neither, the message is
    /// hidden.
    /// </summary>
    private void UpdateSelectKeyMessage()
    {
        if (WaitingForKey)
        {
            DataStore.instance.SetValue<bool>("KeyBindings.SelectKeyMessage.Active", true);
            DataStore.instance.SetValue<string>("KeyBindings.SelectKeyMessage.Text", TextManager.Text(TextID.OptionsKeysInfo));
        }
        else if (emptyKeys.Count > 0)
        {
            DataStore.instance.SetValue<bool>("KeyBindings.SelectKeyMessage.Active", true);
            DataStore.instance.SetValue<string>("KeyBindings.SelectKeyMessage.Text", TextManager.Text(TextID.OptionsKeyBindingsUnassignedKeys));
        }
        else
        {
            DataStore.instance.SetValue<bool>("KeyBindings.SelectKeyMessage.Active", false);
        }
    }

    public void OnApplyClicked()
    {
        // Saving with commands left unbound is refused, and nothing is saved.
        if (emptyKeys.Count > 0)
        {
            Logging.Logger.ErrorFormat(UILog.OPTIONS, "Key Bindings - Apply button was clicked when there are still empty keys - it should be disabled.");
            return;
        }
        foreach (InputToAction.DefinitionReference keyChange in changedKeys)
        {
            // Each pending change is saved individually; UpdateUserDefinedKeys is called once
            // after all of them.
            InputManager.SaveUserDefinedKey(keyChange);

            // Apply modifications to the grouped action commands
            if (keyChange.keyIndex == InputToAction.BindingKeySlot.action)
            {
                foreach (ConnectedCommands connectedCommandsGroup in keyBindingTable.connectedCommands)
                {
                    // When a changed action is the bound action of a connected group, its new key
                    // and mouse input are copied to every connected action. Only the first
                    // matching group is used.
                    if (connectedCommandsGroup.boundAction.actionIndex == keyChange.actionIndex && connectedCommandsGroup.boundAction.contextIndex == keyChange.contextIndex)
                    {
                        foreach (ActionCommand connectedActionCommand in connectedCommandsGroup.connectedActions)
                        {
                            InputToAction.DefinitionReference connectedKeyChange = new InputToAction.DefinitionReference(connectedActionCommand.contextIndex, InputToAction.BindingKeySlot.action, connectedActionCommand.actionIndex, keyChange.keyboardKey, keyChange.mouseKey);
                            InputManager.SaveUserDefinedKey(connectedKeyChange);
                        }
                        break; // inner foreach
                    }
                }
            }
        }

        InputManager.UpdateUserDefinedKeys();
        // Clearing the pending list before the reload makes CanApply and CanCloseMenu report no
        // changes.
        changedKeys.Clear();
        ReloadKeyBindings();
    }

    public void OnDefaultClicked()
    {
        StartCoroutine(OnDefaultClickedCR());
    }
    
    /// <summary>
    /// Asks for confirmation and, if given, resets every user-defined key and discards all pending
    /// and emptied edits before refreshing the list.
    /// </summary>
    private IEnumerator OnDefaultClickedCR()
    {
        waitingForConfirmation = true;

        string confirmMessage = TextManager.Text(TextID.OptionsKeysRevertToDefault);

        UIPopupHelper.ShowConfirmationBoxTwoButton(
            TextManager.Text(TextID.OptionsConfirmBoxTitle),
            confirmMessage,
            TUUILayer.OptionsPopup);

        while (!DataStore.instance.GetValue<bool>("MessageBox.CancelClicked") &&
               !DataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            yield return null;
        }

        if (DataStore.instance.GetValue<bool>("MessageBox.ConfirmClicked"))
        {
            InputManager.ResetAllUserDefinedKeys();
            changedKeys.Clear();
            emptyKeys.Clear();
            ReloadKeyBindings();
            scrollBar.value = 0;
        }

        waitingForConfirmation = false;
    }

    /// <summary>
    /// The menu may close only when there are no pending or emptied edits.
    /// </summary>
    public bool CanCloseMenu()
    {
        return changedKeys.Count == 0 && emptyKeys.Count == 0;
    }

    /// <summary>
    /// Apply needs at least one pending change and no commands left unbound.
    /// </summary>
    public bool CanApply()
    {
        return changedKeys.Count > 0 && emptyKeys.Count == 0;
    }

    /// <summary>
    /// Carousel-key flag from before Start, written back in OnDestroy.
    /// </summary>
    private bool oldHangarCarouselState;
}
