/*
 * Pauses this object's particle system and its children once a frame passes without
 * OnWillRenderObject. It plays them again after the next render, and LateUpdate clears the flag
 * each rendered frame.
 */
using UnityEngine;

public class VFX_CulledParticleDisabler : MonoBehaviour {
	
	
	bool renderedLastFrame = true;
	
	bool pausedAlready = false;

	void OnWillRenderObject()
	{
		renderedLastFrame = true;
	}
	
	// Update is called once per frame
	void LateUpdate () 
	{
		if (!renderedLastFrame)
		{
			if(!pausedAlready)
			{
                particleSystem.Pause(true);
				pausedAlready = true;
			}
		}
		else
		{
			if(pausedAlready)
			{
                particleSystem.Play(true);
				pausedAlready = false;
			}
			
			renderedLastFrame = false;
		}
	}
}
