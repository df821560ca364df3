using Jboy;
using UnityEngine;


/// <summary>
/// Carries the selected tier, which defaults to GameModeTier.Three.
/// </summary>
public class Cfeb : TUUIEvent
{
    public GameModeTier selectedTier = GameModeTier.Three;
}

public class Cgeb : TUUIEvent
{
}
