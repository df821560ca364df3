namespace Assets.Scripts.Game.Events.Systems
{
	/// <summary>
	/// System event carrying one bool value.
	/// </summary>
	public class HideShowGroupPanelEvent : Cueb
	{
		public bool value;
	}
}
