using Jboy;
using UnityEngine;


/// <summary>
/// Carries the selected tier, which defaults to Cvn.Three.
/// </summary>
public class Cfeb : TUUIEvent
{
    public Cvn selectedTier = Cvn.Three;
}

public class Cgeb : TUUIEvent
{
}
