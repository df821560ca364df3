/*
 * Serializable binding of a key, mouse action and modifier to one action.
 */
using System;
using UnityEngine;

namespace InputToAction
{
	[Serializable]
	public class ActionDef
	{
		public MouseAction m_MouseAction;

		public KeyCode key;

		public ActionIndex action;

		public KeyModifiers modifier;

		public bool m_IsEnabled;
	}
}
