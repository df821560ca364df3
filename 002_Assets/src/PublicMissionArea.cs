/*
 * Declares a Unity component type that adds no fields or behaviour.
 */
using UnityEngine;

public class PublicMissionArea : MonoBehaviour
{
}
