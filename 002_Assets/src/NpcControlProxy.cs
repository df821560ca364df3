/*
 * Declares a distinct CharacterControlProxy subtype with no members of its own.
 */
using UnityEngine;
using uLink;

public class NpcControlProxy : CharacterControlProxy
{
}
