/*
 * Colors one site's status sprite every frame from the hill state of its linked capture point,
 * relative to the local player's faction. The sprite uses the ally color when the local faction
 * owns the point and the enemy color when the other faction does. It uses the neutral color when
 * there is no link or the point is inactive, contested or neutral. The scorebar sets and clears
 * the link; this component only reads it.
 */
using talneria;
using WelreLia;
using UnityEngine;

public class TUUIScorebarKOTHCapturePoint : MonoBehaviour
{
	public string autobotSprite;
	public string decepticonSprite;
	public string neutralSprite;

	public Color enemyColor;
	public Color allyColor;
	public Color neutralColor;

	public GameObject statusObject;

	/// <summary>
	/// Set and cleared by the KOTH scorebar from capture point events; null means no active point
	/// for this site.
	/// </summary>
	public KOTHCapturePointComponent linkedCapturePoint;

	private UISprite statusSpriteComponent;
	private Faction localPlayerFaction;

	// Use this for initialization
	private void Start()
	{
		statusSpriteComponent = statusObject.GetComponent<UISprite>();
		// Faction is read once, so every later frame compares ownership against this cached value.
		localPlayerFaction = IGameUI.GetFactionClient();
	}

	// Update is called once per frame
	private void Update()
	{
		// The link is null before the first active event for this site and after an inactive
		// event.
		if (linkedCapturePoint == null)
		{
			statusSpriteComponent.color = neutralColor;
		}
		else
		{
			CapturePointState hillState = linkedCapturePoint.GetHillState();

			if (hillState == CapturePointState.Inactive)
			{
				statusSpriteComponent.color = neutralColor;
			}
			else if (localPlayerFaction == Faction.AUTOBOT)
			{
				if (hillState == CapturePointState.AutobotOwned)
				{
					statusSpriteComponent.color = allyColor;
				}
				else if (hillState == CapturePointState.DecepticonOwned)
				{
					statusSpriteComponent.color = enemyColor;
				}
				else if (hillState == CapturePointState.Contested || hillState == CapturePointState.Neutral)
				{
					statusSpriteComponent.color = neutralColor;
				}
			}
			else
			{
				if (hillState == CapturePointState.AutobotOwned)
				{
					statusSpriteComponent.color = enemyColor;
				}
				else if (hillState == CapturePointState.DecepticonOwned)
				{
					statusSpriteComponent.color = allyColor;
				}
				else if (hillState == CapturePointState.Contested || hillState == CapturePointState.Neutral)
				{
					statusSpriteComponent.color = neutralColor;
				}
			}
		}
	}
}
