/*
 * Holds three lane lists and, on Start, hands this object to the inventory rule's SetLanes if that
 * rule exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogicGameModeDefence : MonoBehaviour
{
    public List<GameObject> top;
    public List<GameObject> middle;
    public List<GameObject> bottom;

    void Start()
    {
		GameModeRuleInventory inventory = GameModeManager.GetRule<GameModeRuleInventory>();
		if (inventory) inventory.SetLanes(gameObject);            
	}
}
