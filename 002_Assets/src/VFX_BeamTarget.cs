/*
 * Each frame points every WaveBeam under the prefab's root at Target. This also clears each beam's
 * hasRunOnce, so none of them skips updating while off-screen.
 */
using UnityEngine;

public class VFX_BeamTarget : MonoBehaviour
{
    public GameObject BeamPrefab;
    public Transform Target;

    void Start() {}

    void Update()
    {
        if(BeamPrefab == null)
            return;

        GameObject parent = BeamPrefab.transform.root.gameObject;
        WaveBeam[] wBeams = parent.GetComponentsInChildren<WaveBeam>();
        foreach(WaveBeam w in wBeams)
        {
            w.SetTarget(Target);
        }
    }
}
