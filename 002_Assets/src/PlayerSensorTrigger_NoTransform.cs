using System;

/// <summary>
/// uLink behaviour that holds just a one-shot flag and a gameplay faction setting.
/// </summary>
public class PlayerSensorTrigger_NoTransform : global::uLink.MonoBehaviour
{
    public global::System.Boolean oneShot;

    public GameplayFactionId gameplayFaction;
}
