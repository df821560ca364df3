/*
 * Holds a particle scale factor and runs in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleScaler : MonoBehaviour {
	public float particleScale = 1.0f;
	public bool alsoScaleGameobject = true;

	void Start () {
	}


	void Update () {
	}  
	
	void ScaleShurikenSystems( float a ) { } 
	void ScaleLegacySystems	 ( float a ) { } 

	/// <summary>
	/// Multiplies the start and end widths of trail renderers in this object and its children by a.
	/// </summary>
	void ScaleTrailRenderers(float a)
	{
		TrailRenderer[] trailRenderers = GetComponentsInChildren<TrailRenderer>();
		foreach(TrailRenderer tr in trailRenderers) {
			tr.startWidth *= a;
			tr.endWidth   *= a;
		}     
	}
}
