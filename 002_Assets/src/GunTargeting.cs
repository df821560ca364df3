using UnityEngine;

/// <summary>
/// Holds a start and end transform; its update methods do nothing.
/// </summary>
public class GunTargeting : MonoBehaviour {

	public Transform m_Start;
	public Transform m_End;

	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
	
	}

}
