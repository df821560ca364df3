/*
 * Shows a health bar beside a target while the player camera is close. OnHover, when hovering
 * starts and no bar exists, creates the bar under parentPanel if the camera is within
 * drawDistance, and Update destroys it once the distance exceeds drawDistance, after which a later
 * hover can create a new one.
 */
using UnityEngine;

public class TargetReticule : MonoBehaviour {

    public GameObject healthbarPrefab;
    public GameObject parentPanel;
    public Camera playerCamera;
    public int drawDistance;

    private GameObject healthbar;



	// Use this for initialization
	void Start () {
	
	}

    void OnHover(bool isVisible)
    {
        if(isVisible && healthbar == null){
            Transform reticuleTransform = gameObject.transform;
            Transform cameraPosition = playerCamera.transform;
            float distance = Vector3.Distance(cameraPosition.localPosition, reticuleTransform.localPosition);
            if (distance < drawDistance)
            {
                //create healthbar gameobject and parent with target gameobject
                healthbar = NGUITools.AddChild(parentPanel, healthbarPrefab);
                HealthbarUpdate healthbarScript = healthbar.GetComponentInChildren<HealthbarUpdate>();
                healthbarScript.parentGameObject = parentPanel;

                //do some sizing stuff
                Transform healthbarTransform = healthbar.transform;
                healthbarTransform.localScale = new Vector3(0.02f, 0.02f);
                // The bar sits at the reticule's x plus half its x scale, 1.5 units higher, at the
                // same depth, scaled to 0.02.
                healthbarTransform.localPosition = new Vector3((reticuleTransform.localPosition.x + (reticuleTransform.localScale.x / 2)), reticuleTransform.localPosition.y + 1.5f, reticuleTransform.localPosition.z);
            }
            
        }
    }

	// Update is called once per frame
	void Update () {
        if(healthbar != null)
        {
            Transform reticuleTransform = gameObject.transform;
            Transform cameraPosition = playerCamera.transform;
            float distance = Vector3.Distance(cameraPosition.localPosition, reticuleTransform.localPosition);

            // After Destroy, Unity's null comparison makes healthbar test as null, which lets
            // OnHover create a new bar.
            if(distance > drawDistance)
            {
                //remove healthbar if target is too far away
                Destroy(healthbar);
            }

        }
	}
} // End of Script
