using System.Collections.Generic;
using UnityEngine;

public class PublicMissionNotification : MonoBehaviour, Cjq
{
	public List<TextID> autobotText;
	public List<TextID> decepticonText;
}
