/*
 * Inspector settings for energon drops: whether blue or red energon spawns, and the minimum and
 * maximum amount of each. The carried counts start at zero.
 */
using UnityEngine;
using uLink;

public class BuildingEnergonDrop : uLink.MonoBehaviour
{
    public bool SpawnBlueEnergon = false;
    public bool SpawnRedEnergon = false;
    private int energonAmountCarried = 0;
    private int redEnergonAmountCarried = 0;
    public int energonDropMin = 10;
    public int energonDropMax = 100;
    public int redenergonDropMin = 10;
    public int redenergonDropMax = 25;
}
