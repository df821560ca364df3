using UnityEngine;

// Class used to handle the flicker on the Rider when getting spawned in
public class BikeRiderFlicker : MonoBehaviour {

	public SkinnedMeshRenderer[] m_riderMeshs;
	public Material m_flickerMaterial;
	
	private Material m_initalMaterial;
	
    public float m_InitalDelayTimer = 1.5f;
	
	public float m_flickerDuration;
	
	public float m_flickerFrequency;
	public float m_flickerDecay;
	
	private float m_flickerTimer;
	private float m_frequencyTimer;
	
	private float m_initalFlickerFrequency;
	private bool m_initalFlickerFrequencySaved;
	
	private float m_DelayTimer;
	private bool m_AllowFlicker;
	
	//0 is the inital mat, 1 is the flicker mat.
	private int m_materialToUse;
	
	/// <summary>
	/// Start runs after the first OnEnable, so that first OnEnable saves the configured start
	/// frequency itself; every enable then restores it.
	/// </summary>
	void Start ( )
	{
		//get the inital material
		if (m_riderMeshs != null)
        {
            if (m_riderMeshs[0] != null)
            {
                // Reading .material gives this renderer its own material instance, which is
                // restored after the flicker ends.
                m_initalMaterial = m_riderMeshs[0].material;
                m_initalFlickerFrequency = m_flickerFrequency;
            }
        }
        
	}
	
	//called when the rider is enabled
	void OnEnable ( )
	{
		if (m_riderMeshs != null)
		{
			if (m_riderMeshs[0] != null)
			{
				// Every spawn resets the delay, timers and frequency so the flicker restarts from
				// the same state; the meshes stay hidden until the delay runs out.
				m_AllowFlicker = false;
				m_frequencyTimer = 0.0f;
				m_flickerTimer = 0.0f;
				m_materialToUse = 0;
				if (!m_initalFlickerFrequencySaved)
				{
					m_initalFlickerFrequency = m_flickerFrequency;
					m_initalFlickerFrequencySaved = true;
				}
				m_flickerFrequency = m_initalFlickerFrequency;
				m_DelayTimer = m_InitalDelayTimer;
                ToggleRiderMesh(false);
			}
		}	
	}
	
	//toggle all the rider meshs active or not.
	void ToggleRiderMesh ( bool a )
	{
		foreach(SkinnedMeshRenderer skin in m_riderMeshs)		
			skin.gameObject.SetActive(a);
	}
	
	
	
	void Update ( )
	{
		//time to start the flicker
		m_DelayTimer -= Time.deltaTime;
		// The delay keeps counting down below zero, but m_AllowFlicker stops the meshes being
		// shown again each frame.
		if (m_DelayTimer <= 0.0f && m_AllowFlicker == false)
		{
			ToggleRiderMesh(true);
			m_AllowFlicker = true;
		}
		
		
		if (m_AllowFlicker == true)
		{
			
			foreach(SkinnedMeshRenderer skin in m_riderMeshs)
            {
                if (skin == null)
                {
                    Debug.LogWarning("The rider mesh is null, get sam K");
                    // One missing renderer stops the flicker for the whole rider, though the loop
                    // still visits the remaining meshes.
                    m_AllowFlicker = false;
                    continue;
                }


                // After the duration every mesh goes back to the initial material, whichever
                // material it showed at that moment.
                if (m_flickerTimer > m_flickerDuration)
                {
                    skin.material = m_initalMaterial;
                    m_AllowFlicker = false;
                    continue;
                }

                //check if we need to do the flicker material
                if (m_frequencyTimer >= m_flickerFrequency)
                {
                    if (m_materialToUse == 0)
                    {
                        if (m_flickerMaterial != null)
                            skin.material = m_flickerMaterial;
                        else
                            Debug.LogWarning("m_flickerMaterial not set on the rider. Someone tell Sam K!!");
                    }
                    else if (m_initalMaterial != null)
                        skin.material = m_initalMaterial;
                    else
                        Debug.LogWarning("m_initalMaterial is not set, how did we even get here?! Tell Sam K");
                }
            }

			
			m_flickerTimer += Time.deltaTime;
			m_frequencyTimer += Time.deltaTime;
			
			//flicker uisng a decay frequency.
			if (m_frequencyTimer >= m_flickerFrequency)
			{
				// Each swap lengthens the next interval by the decay, so the flicker slows down;
				// frequencyTimer is never reset, so swaps go on only while it keeps up with the
				// growing threshold. For example, frequency 0.1 and decay 0.05 give thresholds of
				// 0.1, 0.15, 0.2.
				m_flickerFrequency += m_flickerDecay;
				
				//toggle the materials
				if (m_materialToUse == 0)
				{
					m_materialToUse = 1;
				}
				else
				{
					m_materialToUse = 0;
				}
			}
				
		}
		
	}
}
