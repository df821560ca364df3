using UnityEngine;
using System.Linq;
using Logging;

/// <summary>
/// Trivial MonoBehaviour that's added to all stripped prefabs to make sure they're never instantiated or cloned in-game.
/// </summary>
[AddComponentMenu("")]  // Hide it from component menus
public sealed class PrefabAssetScarecrow : MonoBehaviour
{
	/// <summary>
	/// Any instantiation or clone of a stripped prefab runs Awake, which logs the misuse as an
	/// error.
	/// </summary>
	void Awake()
	{
		Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, "Auto-generated partially stripped prefabs such as ", this.gameObject, " should never be used directly!");
	}
}
