using UnityEngine;

/* 
 * This trigger is for destructable objects, the idea being to create
 * a feeling of progress / satisfaction for the player. Each object,
 * such as a watchtower, should have a game object as a child for each
 * destruction state.
 */
public class DestructibleTrigger: uLink.MonoBehaviour
{
	/**
	 * This is the current destruction state of the object.
	 */
	public int m_State = 0;
	[Objective]
	public int m_objective;
    public GameObject[] m_DestructionStates;
    int m_LastState;

    void Start()
    {
        // -1 matches no state, so the first Update always applies m_State.
        m_LastState = -1;
    }

    void Update()
    {
        if( m_LastState != m_State )
        {
            // Every state child is hidden first, so exactly one stays active; m_State must index a
            // child within the array.
            for( int i = 0; i < m_DestructionStates.GetLength(0); i++ )
            {
                m_DestructionStates[i].SetActive( false );
            }
            m_DestructionStates[m_State].SetActive( true );
            m_LastState = m_State;
        }
    }

    /// <summary>
    /// The owner writes m_State and observers overwrite it; Update then swaps the visible child.
    /// </summary>
    private void uLink_OnSerializeNetworkView( uLink.BitStream stream, uLink.NetworkMessageInfo info )
    {
        if( stream.isWriting )
        {
            stream.Write( m_State );
        }
        else
        {
            m_State = stream.Read<int>();
        }
    }
}
