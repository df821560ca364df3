/*
 * Keeps an inspector-assigned scrollbar Transform in a private serialized field.
 */
using UnityEngine;

public class TUUIButtonScroll : MonoBehaviour
{
    [SerializeField]
    private Transform _scrollbar;
}
