/*
 * An empty MonoBehaviour component; it defines no state or behaviour.
 */
using UnityEngine;

public class TUUIInGameMapManager : MonoBehaviour
{

}
