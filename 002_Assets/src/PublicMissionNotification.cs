/*
 * Mission component holding separate text id lists for autobot and decepticon.
 */
using System.Collections.Generic;
using UnityEngine;

public class PublicMissionNotification : MonoBehaviour, IPublicMissionComponent
{
	public List<TextID> autobotText;
	public List<TextID> decepticonText;
}
