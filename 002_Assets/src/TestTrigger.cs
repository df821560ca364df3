/*
 * Holds a target object and a one-shot flag on an object requiring a BoxCollider.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TestTrigger : MonoBehaviour
{
    public GameObject ObjectToTrigger;
    public bool OneShot;
}
