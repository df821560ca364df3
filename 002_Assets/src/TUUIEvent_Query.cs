using Jboy;
using UnityEngine;


/// <summary>
/// Carries the selected tier, which defaults to Cvn.Three.
/// </summary>
public class Cfeb : Cueb
{
    public Cvn selectedTier = Cvn.Three;
}

public class Cgeb : Cueb
{
}
