/*
 * Networked component with no members of its own.
 */
using UnityEngine;

public class LootDropAwardComponent : uLink.MonoBehaviour
{

}
