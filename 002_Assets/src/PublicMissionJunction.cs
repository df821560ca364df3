/*
 * Mission component whose type is continue-on-all, continue-on-any or branching, plus a clean-up
 * flag.
 */
using UnityEngine;

public class PublicMissionJunction : MonoBehaviour, IPublicMissionComponent
{
    public enum Type
    {
        ContinueWhenAllAreComplete = 0,
        ContinueWhenAnyAreComplete = 1,
        Branching = 2,
    }

    public Type type;
    public bool cleanUpPrevious;
}
