/*
 * Expands placeholder tags in an audio event name into concrete names taken from the GameObject
 * that plays the sound, or from its parents. The tags are handled in a fixed order: [ActiveBot] or
 * [ActiveNPC] first (only one of the two per call), then [ActiveWeapon], [ActiveSurface] and
 * [ActiveFaction]. Each stage works on the output of the stage before it. When a needed component
 * or value can't be found, the error is logged and resolution stops with no usable name.
 */
using System;
using System.Linq;
using Logging;
using UnityEngine;

public class AudioEventTags
{
	public static string GetEventNameWithTagsReplaced(string eventName, GameObject g)
	{
		// A null name yields an empty string. A name with no tags comes back unchanged, even when
		// g is null, because g is only checked inside a tag branch.
		if (eventName == null) return string.Empty;

		if (eventName.Contains("[ActiveBot]"))
		{
			if (g == null)
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" but gameObject is null");
				return string.Empty;
			}
			string nResult;
			NetworkPlayerInstancer pn;
			// The bot name comes from the first of these that is found: NetworkPlayerInstancer's
			// m_CurrentBotRef, then the NPCClient's audio character name, then the UIBotNew's
			// botUID.
			pn = g.GetComponentInParents<NetworkPlayerInstancer>(true);
			if (pn != null)
			{
				nResult = pn.m_CurrentBotRef;
			}
			else
			{
				NPCClient npc = g.GetComponentInParents<NPCClient>(true);
				if (npc != null)
				{
					nResult = npc.AudioParams.CharacterNameForAudio;
				}
				else
				{
					UIBotNew turretmount = g.GetComponentInParents<UIBotNew>(true);

					if (turretmount == null)
					{
						Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but could not find a valid bot");
						return string.Empty;
					}

					nResult = turretmount.botUID.ToString();
				}
			}

			eventName = eventName.Replace("[ActiveBot]", nResult);
		}
		else if (eventName.Contains("[ActiveNPC]"))
		{
			if (g == null)
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" but gameObject is null");
				return string.Empty;
			}
			// The NPCs/ to Bots/ rewrite happens only when [ActiveNPC] is present and the name
			// starts with that prefix.
			if (eventName.StartsWith("NPCs/"))
			{
				ContextLogger.Print("Legacy audio event NPCs/ event received from " + g.name + " - " + eventName + ". Converted to new 'Bots/' format", LogSeverity.Info, g);
				eventName = eventName.Replace("NPCs/", "Bots/");
			}
			NPCClient npc = g.GetComponentInParents<NPCClient>(true);
			if (!npc)
			{
				UnityEngine.Debug.LogError("Attempted to play audio event \"" + eventName + "\" on " + g + " but could not find NPCClient");
				return null;
			}
			eventName = eventName.Replace("[ActiveNPC]", npc.AudioParams.CharacterNameForAudio);
		}

		if (eventName.Contains("[ActiveWeapon]"))
		{
			if (g == null)
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" but gameObject is null");
				return string.Empty;
			}
			string options = String.Empty;
			// The name must have exactly three '/' segments, for example
			// "Weapons/[ActiveWeapon]/Fire", which gives prefix "Weapons/" and suffix "/Fire". Any
			// name substituted earlier must not add slashes, or the count check fails.
			string[] p = eventName.Split(new char[] { '/' });
			if (p.Length != 3)
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but could not extract prefix and suffix of event");
				return string.Empty;
			}
			NPCClient npc = g.GetComponentInParents<NPCClient>(true);
			if (npc != null)
			{
				// An NPC uses its own weapon data and has no fallback to earlier weapon data.
				NpcWeaponData data = npc.Weapon;
				if (data == null)
				{
					Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but the current NpcWeaponData was null.");
					return string.Empty;
				}

				options = AudioManager.FirstExisting(npc, g, p[0] + "/", data.NamesForAudio, "/" + p[2]);
				if (String.IsNullOrEmpty(options))
				{
					Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but could not find any valid audio event from NPC weapon data");
					return string.Empty;
				}
			}
			else
			{
				WeaponControl weapon = g.GetComponentInParents<WeaponControl>(true);
				if (weapon == null)
				{
					Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but could not find WeaponControl");
					return string.Empty;
				}

				// Current weapon data is tried first. Previous data is used when current data is
				// null or gives no result.
				if (weapon.m_CurrentWeaponData == null)
				{
					if (weapon.m_PreviousWeaponData == null)
					{
						Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but the current and previous WeaponData was null.");
						return string.Empty;
					}
					options = AudioManager.FirstExisting(weapon.m_PreviousWeaponData, g, p[0] + "/", weapon.m_PreviousWeaponData.m_WeaponNamesForAudio, "/" + p[2]);
				}
				else
				{
					options = AudioManager.FirstExisting(weapon.m_CurrentWeaponData, g, p[0] + "/", weapon.m_CurrentWeaponData.m_WeaponNamesForAudio, "/" + p[2]);
					if (String.IsNullOrEmpty(options) && (weapon.m_PreviousWeaponData != null))
					{
						options = AudioManager.FirstExisting(weapon.m_PreviousWeaponData, g, p[0] + "/", weapon.m_PreviousWeaponData.m_WeaponNamesForAudio, "/" + p[2]);
					}
				}
				if (String.IsNullOrEmpty(options))
				{
					Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but could not find any valid audio event from weapon data");
					return string.Empty;
				}
			}
			// The whole event name is replaced by the lookup result, not just the tag, so the
			// middle segment is dropped here.
			eventName = options;
		}

		if (eventName.Contains("[ActiveSurface]"))
		{
			if (g == null)
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" but gameObject is null");
				return string.Empty;
			}
			// The surface tracker is looked up on g itself, not its parents, and is added on first
			// use with the TerrainTypes resource and a ground tolerance of 1.0.
			CurrentSurfaceType cst = g.GetComponent<CurrentSurfaceType> ();
			if (cst == null)
			{
				cst = g.AddComponent<CurrentSurfaceType> ();
				cst.surfaceTypes = Resources.Load ("TerrainTypes", typeof(SurfaceTypes)) as SurfaceTypes;
				cst.onGroundTolerance = 1.0f;
			}
			// The surface is sampled 0.3 units above the object's position.
			Vector3 pos = g.transform.position + Vector3.up * 0.3f;
			string surface = cst.GetCurrentSurface (pos).ToString ();
			eventName = eventName.Replace ("[ActiveSurface]", surface);
		}

		if (eventName.Contains("[ActiveFaction]"))
		{
			if (g == null)
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" but gameObject is null");
				return string.Empty;
			}
			Faction f = FactionProvider.GetFaction(g, false);
			// Only Autobot ("AB") and Decepticon ("DC") are mapped. Any other faction ends
			// resolution with an empty result.
			if (f == Faction.AUTOBOT)
			{
				eventName = eventName.Replace("[ActiveFaction]", "AB");
			}
			else if (f == Faction.DECEPTICON)
			{
				eventName = eventName.Replace("[ActiveFaction]", "DC");
			}
			else
			{
				Logger.Error(GameLog.AUDIO, "Attempted to play audio event \"" + eventName + "\" on " + g + " but faction isn't known");
				return string.Empty;
			}
		}
		return eventName;
	}
}
