/*
 * Smooths networked NPC movement on the client. NpcSync RPCs push timestamped sync states into a
 * ring buffer, and each Update shows the NPC a fixed delay in the past. When buffered states
 * surround that moment, it interpolates position, yaw and velocity between them. Otherwise it
 * projects the newest state along its velocity, up to a limit. Moves go through MoveToPosition,
 * which uses the CharacterController near the local player.
 */
using System.Linq;
using UnityEngine;
using uLink;
using Logging;

[RequireComponent(typeof(uLinkNetworkView))]
[RequireComponent(typeof(CharacterController))]
public class NPCSmoothCharacterClient : uLink.MonoBehaviour
{
    const int bufferSize = 20;
    NPCClient npcClient;
    CharacterController characterController;

    public struct State
    {
        public double Timestamp;
        public NPCSync SyncState;
    }

    RingBuffer<State> states = new RingBuffer<State>(bufferSize);
    public double interpolationBackTime = 0.2;
    public double extrapolationLimit = 0.5;
    public float useCharacterControllerPadding = 0.5f;

    void Awake()
    {
        npcClient = GetComponent<NPCClient>();
        characterController = GetComponent<CharacterController>();
    }

    void Update()
    {
        if (states.Count == 0)
            return;
        Vector3 debugVelocity = Vector3.zero;
        Vector3 oldAngles = transform.localRotation.eulerAngles;
        // Showing the NPC behind network time lets later states arrive, so that two samples
        // usually surround the displayed moment.
        double interpolationTime = uLink.Network.time - interpolationBackTime;
        // Index 0 is treated as the newest state; if it is later than the target time, an older
        // buffered state may bracket the target, and otherwise the code extrapolates.
        if (states[0].Timestamp > interpolationTime)
        {
            int i = 0;
            // Walks from newest toward oldest to the first state at or before the target; if no
            // state qualifies, i stops at the oldest entry.
            for (; i < states.Count - 1; ++i)
            {
                if (states[i].Timestamp <= interpolationTime)
                    break;
            }

            // lhs is the next newer state, or the same state when i is 0, such as with a single
            // buffered state.
            State lhs = states[Mathf.Max(i - 1, 0)];
            State rhs = states[i];
            double timeSpan = lhs.Timestamp - rhs.Timestamp;
            // Equal or near-equal timestamps would divide by almost zero, so that case snaps to
            // rhs instead.
            if (timeSpan > 0.0001)
            {
                double t = interpolationTime - rhs.Timestamp;
                // For example, rhs at 1.0, lhs at 1.1 and target 1.05 give x = 0.05 / 0.1 = 0.5; a
                // negative x, when even the oldest state is later than the target, is clamped to 0
                // by Lerp and Slerp.
                float x = (float)(t / timeSpan);
                MoveToPosition(Vector3.Lerp(rhs.SyncState.Position, lhs.SyncState.Position, x));
                // Only yaw comes from the network, while pitch and roll keep their current local
                // values.
                Quaternion lhsRot = Quaternion.Euler(oldAngles.x, rhs.SyncState.RotationAngle.y, oldAngles.z);
                Quaternion rhsRot = Quaternion.Euler(oldAngles.x, lhs.SyncState.RotationAngle.y, oldAngles.z);
                transform.localRotation = Quaternion.Slerp(lhsRot, rhsRot, x);
                npcClient.SetVelocity(Vector3.Lerp(rhs.SyncState.Velocity, lhs.SyncState.Velocity, x));
            }
            else
            {
                // Velocity is estimated from this frame's jump, divided by the frame time.
                debugVelocity = rhs.SyncState.Position - transform.localPosition;
                MoveToPosition(rhs.SyncState.Position);
                transform.localRotation = Quaternion.Euler(oldAngles.x, rhs.SyncState.RotationAngle.y, oldAngles.z);
                npcClient.SetVelocity(debugVelocity / Time.deltaTime);
            }
        }
        else
        {
            State latest = states[0];
            // For example, newest at 2.0 and target 2.3 project 0.3 seconds of that state's
            // velocity.
            float extrapolationLength = (float)(interpolationTime - latest.Timestamp);
            // Past extrapolationLimit the NPC holds at the last known position.
            if (extrapolationLength < extrapolationLimit)
            {
                MoveToPosition(latest.SyncState.Position + (latest.SyncState.Velocity * extrapolationLength));
                transform.localRotation = Quaternion.Euler(oldAngles.x, latest.SyncState.RotationAngle.y, oldAngles.z);
                npcClient.SetVelocity(latest.SyncState.Velocity);
            }
            else
            {
                MoveToPosition(latest.SyncState.Position);
                transform.localRotation = Quaternion.Euler(oldAngles.x, latest.SyncState.RotationAngle.y, oldAngles.z);
                npcClient.SetVelocity(latest.SyncState.Velocity);
            }
        }

        // Target info always comes from the newest state, not from the displayed moment.
        npcClient.SetTargetInfo(states[0].SyncState.HasTarget, states[0].SyncState.TargetCenterPosition, states[0].SyncState.TargetId);
    }

    /// <summary>
    /// Near the local player, CharacterController.Move lets collisions stop the NPC; farther away
    /// the position is assigned directly.
    /// </summary>
    void MoveToPosition(Vector3 destination)
    {
        var localPlayer = PlayerControlClient.localPlayer;
        if (localPlayer != null)
        {
            var distanceSq = (localPlayer.transform.position - transform.position).sqrMagnitude;
            var localPlayerRadius = localPlayer.collider.bounds.size.x;
            // For example, radius 0.5, player width 1 and padding 0.5 give 2, so Move is used
            // within 2 units.
            var thresholdDist = characterController.radius + localPlayerRadius + useCharacterControllerPadding;
            // Squared so it compares against sqrMagnitude without a square root.
            thresholdDist *= thresholdDist;

            if (distanceSq < thresholdDist)
            {
                characterController.Move(destination - transform.position);
                return;
            }
        }

        transform.localPosition = destination;
    }

    [UnityEngine.RPC]
    void NpcSync(NPCSync syncState, uLink.NetworkMessageInfo info)
    {
        // The buffer stores the message timestamp supplied by uLink, not the local arrival time.
        states.Add(new State
        {
            Timestamp = info.timestamp,
            SyncState = syncState
        });

        // The newest entry should carry the largest timestamp; an out-of-order state is logged but
        // kept.
        if (states.Count > 2)
        {
            if (states[0].Timestamp < states[1].Timestamp)
                Logger.Error(GameLog.NPC, "Timestamp inconsistent: " + states[0].Timestamp + " should be greater than " + states[1].Timestamp);
        }
    }
}
