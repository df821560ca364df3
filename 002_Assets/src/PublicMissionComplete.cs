/*
 * Public mission component whose only setting is the autoStart flag.
 */
using UnityEngine;

public class PublicMissionComplete : MonoBehaviour, IPublicMissionComponent
{
    public bool autoStart;
}
