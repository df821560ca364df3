using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// Nullable colours let a sender leave either colour unset.
	/// </summary>
	public class TUUISkinSelectedEvent : Cueb
	{
		public Color? colorA;

		public Color? colorB;
	}
}
