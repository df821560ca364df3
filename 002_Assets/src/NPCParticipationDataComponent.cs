using UnityEngine;
using uLink;
using Logging;
using TUUIndex;

/// <summary>
/// Carries no data or logic of its own.
/// </summary>
public class NPCParticipationDataComponent : uLink.MonoBehaviour {
}
