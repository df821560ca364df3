/*
 * Start adds the mining HUD prefab as a child, places it 2 units above this object's world
 * position and scales it uniformly by scale; Update does nothing.
 */
using UnityEngine;

public class TUUIAttachMiningHUD : MonoBehaviour {

    public GameObject miningHudPrefab;
    public float scale;

    private GameObject miningHud;

	// Use this for initialization
	void Start () {
        miningHud = NGUITools.AddChild(gameObject, miningHudPrefab);

        Transform tr = miningHud.transform;
        tr.position = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
        tr.localScale = new Vector3(scale, scale, scale);
	}
	
	// Update is called once per frame
	void Update () {

	}
}
