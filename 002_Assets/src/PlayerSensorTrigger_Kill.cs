using System;

/// <summary>
/// Holds only a one-shot flag and a gameplay faction. Unity adds a BoxCollider whenever this is
/// attached.
/// </summary>
[global::UnityEngine.RequireComponent(typeof(global::UnityEngine.BoxCollider))]
public class PlayerSensorTrigger_Kill : global::uLink.MonoBehaviour
{
    public global::System.Boolean oneShot;

    public GameplayFactionId gameplayFaction;
}
