/*
 * Holds one input context's bindings: four directional ActionDefs, an action array, and flags for
 * pausing and movement axes. The enable helpers find entries through ActionArrayIndex. The bulk
 * helpers first set every entry through SetAllActionsEnabledState, then flip the listed actions
 * one by one, and write the movement-axes flag last so the argument given wins. No helper here
 * changes an entry bound to Escape.
 */
using System;

namespace InputToAction
{
	[Serializable]
	public class Context
	{
		// The files name the input contexts through this class as well (Context.InGame ...).
		public const InputContext None = InputContext.None, NoContext = InputContext.None, InGame = InputContext.InGame, Chat = InputContext.Chat, FreeMouseMode = InputContext.FreeMouseMode, PauseMenu = InputContext.PauseMenu, Scoreboard = InputContext.Scoreboard, NoInputWithPause = InputContext.NoInputWithPause, NoInputWithoutPause = InputContext.NoInputWithoutPause, TierProgression = InputContext.TierProgression;

		public InputContext m_ContextIndex;

		public ActionDef leftKey = new ActionDef();

		public ActionDef rightKey = new ActionDef();

		public ActionDef upKey = new ActionDef();

		public ActionDef downKey = new ActionDef();

		public ActionDef[] actions;

		public bool m_CanPause;

		public bool m_AreMovementAxesEnabled;

		/// <summary>
		/// Linear search that returns the first matching index, or -1 when actions is null or
		/// nothing matches; later duplicates are never reached.
		/// </summary>
		public int ActionArrayIndex(ActionIndex actionIndex)
		{
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					if (actions[i].action != actionIndex)
					{
						continue;
					}
					return i;
				}
			}
			return -1;
		}

		public void SetMovementAxesEnabledState(bool enabled)
		{
			m_AreMovementAxesEnabled = enabled;
		}

		public void SetActionEnabledState(ActionIndex actionIndex, bool enabled)
		{
			if (actions != null)
			{
				int index = ActionArrayIndex(actionIndex);
				// Entries bound to Escape keep their enabled state, so every helper that enables
				// or disables actions leaves them as they are.
				if (index != -1 && actions[index].key != UnityEngine.KeyCode.Escape)
				{
					actions[index].m_IsEnabled = enabled;
				}
			}
		}

		public void SetAllActionsEnabledState(bool actionsEnabled, bool movementAxesEnabled)
		{
			if (actions != null)
			{
				for (int i = 0; i < actions.Length; i++)
				{
					if (actions[i].key != UnityEngine.KeyCode.Escape)
					{
						actions[i].m_IsEnabled = actionsEnabled;
					}
				}
			}
			m_AreMovementAxesEnabled = movementAxesEnabled;
		}

		public void DisableAllAndEnableSpecificActions(ActionIndex[] enabledActions, bool movementAxesEnabled)
		{
			SetAllActionsEnabledState(false, false);
			for (int i = 0; i < enabledActions.Length; i++)
			{
				SetActionEnabledState(enabledActions[i], true);
			}
			m_AreMovementAxesEnabled = movementAxesEnabled;
		}

		/// <summary>
		/// When actions is null this does nothing at all, movement flag included, unlike
		/// DisableAllAndEnableSpecificActions, which still sets the flag.
		/// </summary>
		public void EnableAllAndDisableSpecificActions(ActionIndex[] disabledActions, bool movementAxesEnabled)
		{
			if (actions != null)
			{
				SetAllActionsEnabledState(true, true);
				for (int i = 0; i < disabledActions.Length; i++)
				{
					SetActionEnabledState(disabledActions[i], false);
				}
				m_AreMovementAxesEnabled = movementAxesEnabled;
			}
		}
	}
}
