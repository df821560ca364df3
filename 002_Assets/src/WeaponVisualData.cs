/*
 * Holds a reference to a MaterialManager for use by other components.
 */
using UnityEngine;

public class WeaponVisualData : MonoBehaviour
{
    public MaterialManager m_MaterialManager;
}
