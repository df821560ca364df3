/*
 * Holds a player's progress-state bit flags and sends each frame's changes to the server. Update
 * calls _Update, which compares the current flags with last frame's, sends the newly set and newly
 * cleared bits by RPC, and then records the current flags as previous. That order matters, because
 * copying first would hide every change. SetState and ClearState edit the flags locally.
 * ClearState also resets mouse-look rotation or steer time when those bits are cleared. The server
 * applies the received bits through SetPlayerProgressStateRPC.
 */
using Logging;
using UnityEngine;

public class PlayerProgressState : uLink.MonoBehaviour
{
    #region Methods

    public void _Start()
    {
    }

	public void _OnDestroy()
    {
    }

    public void _Update()
    {
        if ( m_PreviousPlayerProgressStateFlags != m_PlayerProgressStateFlags )
        {
            // Example: previous 0101 and current 0110 give set = 1010 & 0110 = 0010 and cleared =
            // 0101 & 1001 = 0001.
            uint setFlags = ~(uint)m_PreviousPlayerProgressStateFlags & (uint)m_PlayerProgressStateFlags;
            uint clearedFlags = (uint)m_PreviousPlayerProgressStateFlags & ~(uint)m_PlayerProgressStateFlags;
            // Runs only on frames where the flags differ, so frames with no change send nothing.
            networkView.RPC("SetPlayerProgressStateRPC", uLink.RPCMode.Server, setFlags, clearedFlags);
        }
    }

    /// <summary>
    /// Clearing UseMouseLook zeroes the accumulated rotation, and clearing UseMouseSteer resets the
    /// ground vehicle's steer time. Each step is skipped if the component it needs is missing.
    /// </summary>
    [UnityEngine.RPC]
    public void _ClearState(ProgressStateFlags a)
    {
        if ( m_PlayerInterface )
        {
            if ( ( a & ProgressStateFlags.UseMouseLook ) != ProgressStateFlags.None && m_PlayerInterface.m_PlayerRotationControl )
            {
                m_PlayerInterface.m_PlayerRotationControl.AccumulatedRotation = 0f;
            }

            if ( ( a & ProgressStateFlags.UseMouseSteer ) != ProgressStateFlags.None )
            {
                PlayerControlClient comp = m_PlayerInterface.GetPlayerControl() as PlayerControlClient;
                if ( comp && comp.GroundVehicle)
                {
                    comp.GroundVehicle.ResetSteerTime();
                }
            }
		}
	}

	public void Start()
    {
        // Both fields are set to None, so a serialized starting value is discarded and no change
        // is sent on the first frame.
        m_PlayerProgressStateFlags = m_PreviousPlayerProgressStateFlags = ProgressStateFlags.None;
		m_PlayerInterface = GetComponent<PlayerInterface>();
        if ( m_PlayerInterface )
        {
            m_PlayerInterface.SetPlayerProgressStateComponent(this);
            m_Initialised = true;
        }
        else
        {
            Logger.Error(GameLog.GAME_COMPONENTS, "PlayerProgressState Start No player interface found");
        }
        _Start();
    }

    void OnDestroy()
    {
        _OnDestroy();
        // Only unregisters from a PlayerInterface that Start actually registered with.
        if ( m_Initialised )
        {
            if ( m_PlayerInterface )
            {
                m_PlayerInterface.SetPlayerProgressStateComponent(null);
            }
            else
            {
                Logger.Error(GameLog.GAME_COMPONENTS, "PlayerProgressState OnDestroy - No player interface found");
            }
        }
        m_Initialised = false;
    }

	public void Update()
	{
        _Update();
        // Must run after _Update so that the diff sees this frame's changes.
        m_PreviousPlayerProgressStateFlags = m_PlayerProgressStateFlags;
    }

    public void SetState(ProgressStateFlags a)
    {
        m_PlayerProgressStateFlags = (m_PlayerProgressStateFlags | a);
    }

    public void ClearState(ProgressStateFlags a)
    {
        m_PlayerProgressStateFlags = (m_PlayerProgressStateFlags & (~a) );
        _ClearState(a);
    }

    public bool TestState(ProgressStateFlags a)
    {
        return ((m_PlayerProgressStateFlags & a) != ProgressStateFlags.None);
    }

	[UnityEngine.RPC]
	public void SetPlayerProgressStateRPC(uint a, uint b)
	{
        // Set bits are applied before cleared ones. Because the two masks come from a diff, no bit
        // appears in both.
        SetState((ProgressStateFlags)a);
        ClearState((ProgressStateFlags)b);
	}
	#endregion

	#region Properties
	public ProgressStateFlags PlayerProgressStateFlags
	{
		get
		{
            return m_PlayerProgressStateFlags;
		}
	}
	#endregion

	#region Fields
    private ProgressStateFlags m_PreviousPlayerProgressStateFlags;
    [SerializeField] 
    private ProgressStateFlags m_PlayerProgressStateFlags;
    private PlayerInterface m_PlayerInterface;
    private bool m_Initialised = false;
	#endregion
}
