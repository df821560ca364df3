/*
 * Every frame, writes alpha into this object's projector material colour, keeping red, green and
 * blue; skipped while projector or material is missing.
 */
using UnityEngine;

public class SetProjectionAlpha : MonoBehaviour {

    private Projector projector;

    public float alpha = 1.0f;

	void Start() 
	{
        projector = GetComponent<Projector>();
	}

	void Update () 
    {
        if (!projector || !projector.material)
        {
            return;
        }

        Color colour = projector.material.color;
        colour.a = alpha;
        projector.material.color = colour;
    }

}
