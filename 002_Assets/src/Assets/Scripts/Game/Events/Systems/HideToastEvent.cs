/*
 * Toast-hide event carrying a toast type, a stored prefab, an override flag and an inviter name.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class HideToastEvent : TUUIEvent
	{
		public TUUIToastPopUp.ToastType toastType;

		public GameObject storedPrefab;

		public bool overrideAny;

		public string inviter;
	}
}
