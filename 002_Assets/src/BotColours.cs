using System;
using UnityEngine;

/// <summary>Define the colours of the appearance mask for a bot pel. There are
/// two sets of colour, the alt lets us support teams of more than 4 bots.</summary>
[Serializable]
public class BotColours
{
    public BotColours()
    {
        // The alternate pair starts with the same black/white pair as the main colours until it is
        // set.
        twoToneColourA = altTwoToneColourA = Color.black;
        twoToneColourB = altTwoToneColourB = Color.white;
    }

    public Color twoToneColourA;
    public Color twoToneColourB;
    public Color altTwoToneColourA;
    public Color altTwoToneColourB;
}
