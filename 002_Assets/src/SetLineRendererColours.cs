/*
 * Pushes StartColour and EndColour onto this object's line renderer every frame, so edits show
 * live; does nothing while the renderer or its material is missing.
 */
using UnityEngine;

public class SetLineRendererColours : MonoBehaviour {

    public Color StartColour;
    public Color EndColour;

    private LineRenderer lineRenderer;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }
    /// Now apply the change in realtime 
	void Update () 
	{

        if (!lineRenderer || !lineRenderer.material)
        {
            return;
        }

        lineRenderer.SetColors(StartColour, EndColour);
	}

}
