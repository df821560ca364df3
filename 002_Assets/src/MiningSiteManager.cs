/*
 * Holds one inspector-set integer, concurrentActiveMines, and nothing else.
 */
using UnityEngine;

public class MiningSiteManager : MonoBehaviour
{

	public int concurrentActiveMines;

}
