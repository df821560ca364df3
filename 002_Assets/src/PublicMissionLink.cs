/*
 * Graph node: each link lists the links after and before it.
 */
using UnityEngine;

public class PublicMissionLink : MonoBehaviour
{
    public PublicMissionLink[] next = new PublicMissionLink[0];
    public PublicMissionLink[] previous = new PublicMissionLink[0];
}
