/*
 * Every frame, copies colour, alpha included, onto this object's projector material colour;
 * skipped while the projector or its material is missing.
 */
using UnityEngine;

public class SetProjectionColour : MonoBehaviour
{

    public Color colour;

    private Projector projector;

    void Start()
    {
        projector = GetComponent<Projector>();
    }

    void Update()
    {
        if (!projector || !projector.material)
        {
            return;
        }

        Color colour2 = projector.material.color;
        colour2 = colour;
        projector.material.color = colour2;
    }
}
