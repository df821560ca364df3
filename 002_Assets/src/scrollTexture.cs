/*
 * Scrolls one texture's offset on a renderer material at uvAnimationRate per second; enable can
 * randomise either axis, and an axis left unrandomised carries its value over between enables.
 */
using UnityEngine;

public class scrollTexture : MonoBehaviour 
{

	public int materialIndex = 0;
	public Vector2 uvAnimationRate = new Vector2(1.0f, 0.0f );
	public string textureName = "_MainTex";
	
	Vector2 uvOffset = Vector2.zero;

	public bool randomStartU = false;
	public bool randomStartV = false;

	void OnEnable()
	{
		if (renderer == null)
		{
			return;
		}
			
		if (randomStartU)
		{
			uvOffset.x = Random.Range (0.0f, 1.0f);
		}
		if (randomStartV)
		{
			uvOffset.y = Random.Range (0.0f, 1.0f);
		}
		
	}

	void LateUpdate() 
	{
		// The offset advances even while the renderer is disabled, so scrolling resumes further
		// along.
		uvOffset += (uvAnimationRate * Time.deltaTime );
		if( renderer && renderer.enabled  ) 
		{
	    	renderer.materials[materialIndex].SetTextureOffset( textureName, uvOffset );
		}
	}
}
