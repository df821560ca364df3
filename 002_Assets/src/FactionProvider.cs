/*
 * Finds the faction of a game object by looking for a FactionProvider on it or its parents. The
 * provider's abstract GetFaction supplies the value. A null target or a missing provider gives
 * Faction.UNKNOWN after logging.
 */
using Logging;
using UnityEngine;

public abstract class FactionProvider : uLink.MonoBehaviour
{
	public static Faction GetFaction(GameObject target, bool warnIfMissing = true)
	{
		if (target == null)
		{
			Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
			{
				"Failed to Get Faction on a Null Object!"
			});
			return Faction.UNKNOWN;
		}
		FactionProvider componentInParents = GameObjectExtensions.GetComponentInParents<FactionProvider>(target, true);
		if (componentInParents == null)
		{
			if (warnIfMissing)
			{
				Logger.Warning<GameLog>(GameLog.GAME_COMPONENTS, new object[]
				{
					"No faction",
					target
				});
			}
			return Faction.UNKNOWN;
		}
		return componentInParents.GetFaction();
	}

	/// <summary>
	/// Two objects are enemies whenever their factions differ, including UNKNOWN against a real
	/// faction. Two objects that both lack a provider compare as UNKNOWN equals UNKNOWN, so they
	/// are not enemies.
	/// </summary>
	public static bool IsEnemy(GameObject first, GameObject second)
	{
		Faction faction = FactionProvider.GetFaction(second, true);
		return faction != FactionProvider.GetFaction(first, true);
	}

	public abstract Faction GetFaction();
}
