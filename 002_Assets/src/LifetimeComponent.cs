using UnityEngine;

public class LifetimeComponent : MonoBehaviour
{
	public float lifeTime;

	// Use this for initialization
	void Start () {
		// Destruction is scheduled once, in Start; changing lifeTime afterwards has no effect.
		GameObject.Destroy(gameObject, lifeTime);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
