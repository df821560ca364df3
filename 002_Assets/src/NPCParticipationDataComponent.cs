/*
 * Networked component with no fields or methods of its own.
 */
using UnityEngine;
using uLink;
using Logging;

public class NPCParticipationDataComponent : uLink.MonoBehaviour {
}
