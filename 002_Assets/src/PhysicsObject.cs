/*
 * Limits a physics object's lifetime: it registers with PhysicsObjectManager, swaps in its
 * replacement shader, fades during its final second, then destroys itself and deregisters.
 */
using UnityEngine;

public class PhysicsObject : MonoBehaviour {
	private Material material;
	[Range(1f,100f)]
	public float life = 10.0f;
	void Start () {
		PhysicsObjectManager.Register(this);
		Shader shader = PhysicsObjectManager.ReplacementShader();
		if(shader != null && renderer)
		{
			material = renderer.material;
			if(material != null)
			{
				material.shader = shader;
			}
		}
	}
	
	void Update () {
	
		life -= Time.deltaTime;
		if(life <= 0.0f)
		{
			Destroy(gameObject);
		}
		else if(life < 1.0f)
		{
			if(material != null)
			{
				// Alpha tracks the remaining life; for example, 0.4 seconds left gives alpha 0.4.
				material.SetColor("_Color", new Color(0.0f,0.0f,0.0f,life));
			}
		}
	}
	void OnDestroy()
	{
		PhysicsObjectManager.DeRegister(this);
	}
}
