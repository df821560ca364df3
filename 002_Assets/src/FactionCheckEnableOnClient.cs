/*
 * On enable, deactivates its GameObject whenever the client faction from IGameUI differs from the
 * configured one.
 */
using UnityEngine;

public class FactionCheckEnableOnClient : MonoBehaviour
{
	public Faction faction;

	private void OnEnable()
	{
		if (IGameUI.GetFactionClient(null) != this.faction)
		{
			base.gameObject.SetActive(false);
		}
	}
}
