/*
 * Identifies a binding by context, key slot and action, plus the keyboard key and mouse action
 * bound to it. Two references can be compared by command, by key, or by both.
 */
using System;

namespace InputToAction
{
	public class DefinitionReference : IEquatable<DefinitionReference>
	{
		public InputContext contextIndex;

		public BindingKeySlot keyIndex;

		public UnityEngine.KeyCode keyboardKey;

		public ActionIndex actionIndex = ActionIndex.None;

		public MouseAction mouseKey = MouseAction.None;

		public DefinitionReference()
		{
		}

		public DefinitionReference(InputContext context, BindingKeySlot key = BindingKeySlot.action, ActionIndex action = ActionIndex.None, UnityEngine.KeyCode keyboard = UnityEngine.KeyCode.None, MouseAction mouse = MouseAction.None)
		{
			contextIndex = context;
			keyIndex = key;
			actionIndex = action;
			keyboardKey = keyboard;
			mouseKey = mouse;
		}

		/// <summary>
		/// Equal only when the command triple and both bound keys match; HasSameCommand alone
		/// matches a slot whatever key is on it.
		/// </summary>
		public bool Equals(DefinitionReference other)
		{
			return HasSameCommand(other) && HasSameKey(other);
		}

		public bool HasSameCommand(DefinitionReference other)
		{
			return contextIndex == other.contextIndex && keyIndex == other.keyIndex && actionIndex == other.actionIndex;
		}

		public bool HasSameKey(DefinitionReference other)
		{
			return keyboardKey == other.keyboardKey && mouseKey == other.mouseKey;
		}
	}
}
