/*
 * Vote toast carrying a countdown, header, title and description text, option TextIDs, KeyCodes, a
 * bot, a GameModeVoteSystem, the number of votes needed, and the starter's name. The starter's
 * name defaults to an empty string, not null.
 */
using UnityEngine;

namespace Assets.Scripts.Game.Events.Systems
{
	public class TUUIToastPopUpVoteData : TUEventToastPopUp
	{
		public int countdownSeconds;

		public TextID header;

		public TextID title;

		public TextID description;

		public TextID[] options;

		public KeyCode[] keys;

		public WelreLia.Bot botID;

		public GameModeVoteSystem voteSystem;

		public int votesNeeded;

		public string voteStarterName = string.Empty;
	}
}
