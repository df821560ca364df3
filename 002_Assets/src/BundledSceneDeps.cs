/*
 * Holds asset references on an object that survives scene loads, then destroys itself once
 * BundleLoader.instance has no current scene requests.
 */
using UnityEngine;

[AddComponentMenu("")]
public class BundledSceneDeps : MonoBehaviour
{
    public Object[] assets;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (BundleLoader.instance.currentSceneRequests.Count == 0) {
            Destroy(gameObject);
        }
    }
}
