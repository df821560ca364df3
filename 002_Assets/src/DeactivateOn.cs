using System.Collections.Generic;
using UnityEngine;

// Provides a generic method to deactivate game objects based on an input event
// Note: this script needs to be on a game object that will be activated by the event after the objects have been deactivated
public abstract class DeactivateOn : MonoBehaviour
{
    //An ordered list of game objects that we 
    //will deactivate
    public List<GameObject> gameObjectsToDeactivate = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Deactivate()
    {
        // Null entries throw.
        foreach (GameObject go in gameObjectsToDeactivate)
        {
            go.SetActive(false);
        }
    }

}
