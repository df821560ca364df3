/*
 * Component with no fields or methods; it carries no data itself.
 */
using UnityEngine;

public class NpcDamageResistanceComponent : MonoBehaviour {
}
