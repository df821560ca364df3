/*
 * Opens and closes a door by playing its close clip forward to shut it and backward to open it.
 * With a valid objective UID, the objective's value drives the door: nonzero opens it and zero
 * closes it. Without one, colliders entering and leaving the trigger are kept in a list, and the
 * door stays open while any remain.
 */
using UnityEngine;
using System.Collections.Generic;
using WelreLia;

public class OpenDoorComponent : MonoBehaviour 
{
    public AnimationClip m_openAnimation;
    public AnimationClip m_closeAnimation;
    /// <summary>
    /// True from the moment an open starts until a close starts; both paths check it, so a repeated
    /// request is ignored.
    /// </summary>
    private bool m_isOpening = false;

	[Uid]
	public int controlObjective;
	
	// Use this for initialization
	private void Start () 
	{	
    
        if (m_openAnimation == null)
        {
            Debug.LogError("Open Anim is null");
            return;
        }
        if (m_closeAnimation == null)
        {
            Debug.LogError("Close Anim is null");
            return;
        } 
        // Plays the close clip forward so the door begins shut.
        animation.Play(m_closeAnimation.name);
	}


	private void OnEnable()
	{
		if(UidUtils.IsUidValid(controlObjective))
		{
			// register to know when it changes
			Objectives.RegisterListener(controlObjective,OnObjectiveSet, 1);
		}	
		
	}
	/// <summary>
	/// Undoes the OnEnable registration so a disabled door gets no objective callbacks.
	/// </summary>
	private void OnDisable()
	{
		if(UidUtils.IsUidValid(controlObjective))
		{
			Objectives.DeRegisterListener(controlObjective,OnObjectiveSet);
		}			
	}
	
	private void OnObjectiveSet(int 	uid, int 	val)
	{
		if(uid == controlObjective)
		{
			if(val == 0)
			{
                if (!m_isOpening)
                    return;

                // Close the door
                AnimationState anim = animation[m_closeAnimation.name];
                anim.speed = 1;
                anim.time = Mathf.Clamp(anim.time, 0, anim.length);
                m_isOpening = false;   
			}
			else
			{	
                if (m_isOpening)
                    return;

                // Open the door
                AnimationState anim = animation[m_closeAnimation.name];
                anim.speed = -1;
                anim.time = Mathf.Clamp(anim.time, 0, anim.length);
                m_isOpening = true; 
			}

		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
		// Runs only in trigger mode: entries for destroyed objects that never sent an exit are
		// dropped, then the door closes if the list is empty.
		if(!UidUtils.IsUidValid(controlObjective))
		{
			// remove the null players just in case
			m_players.RemoveAll(a => { return (a==null);});
			TryClose();
		}
	}
	
	private void OnTriggerEnter (Collider other)
	{
		if(!UidUtils.IsUidValid(controlObjective))
		{
			// Every entry adds one item with no duplicate check, and each exit removes one.
			m_players.Add(other.gameObject);
			
			TryOpen();
		}

	}
	
	private void OnTriggerExit (Collider other)
	{
		if(!UidUtils.IsUidValid(controlObjective))
		{
			if(m_players.Contains(other.gameObject))
			{
				m_players.Remove(other.gameObject);
			}
            else
            {
                Debug.LogError("Removing player that doesn't exist in the list: " + other.gameObject + ":" + m_players.Count);
            }
			
			TryClose();
		}
		
	}

    private List<GameObject> m_players = new List<GameObject>();

	private void TryOpen()
	{
		if (m_players.Count == 0)
            return;
        
        if (m_isOpening)
            return;

        // Open the door
        AnimationState anim = animation[m_closeAnimation.name];
        anim.speed = -1;
        // Keeps time inside the clip before reversing; a time of 2.7 on a 2-second clip becomes 2,
        // so the reversed play starts at once.
        anim.time = Mathf.Clamp(anim.time, 0, anim.length);
        m_isOpening = true; 
	}
	
	private void TryClose()
	{
		if (m_players.Count != 0)
            return;
        
        if (!m_isOpening)
            return;

        // Close the door
        AnimationState anim = animation[m_closeAnimation.name];
        anim.speed = 1;
        anim.time = Mathf.Clamp(anim.time, 0, anim.length);
        m_isOpening = false;
	}

}
