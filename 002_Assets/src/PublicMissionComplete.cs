using UnityEngine;

public class PublicMissionComplete : MonoBehaviour, Cjq
{
    public bool autoStart;
}
