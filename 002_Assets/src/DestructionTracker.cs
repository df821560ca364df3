using UnityEngine;

/*
	The DestructionTracker is attached to a GameObject so that wrapped references to the GameObject
	and its Components can tell when it has been destroyed.
	When destroyed, it updates internal vars to reflect the destroyed state, and it keeps the
	GameObject's instance id available after destruction.
*/
internal class DestructionTracker : MonoBehaviour
{
    private bool _destroyed;

    internal int gameObjectInstanceId { get; private set; }

    /// <summary>
    /// Unity's overloaded bool on `this` turns false once the native object is gone. That covers
    /// destruction even if OnDestroy has not yet set the flag.
    /// </summary>
    internal bool destroyed
    {
        get
        {
            // Some older unity versions sets an m_CachedPtr to Zero upon destruction.
            return _destroyed || !this;
        }
    }

    private void Awake()
    {
        // Save this for later, because once destroyed, unity will not allow us to access GameObject
        gameObjectInstanceId = gameObject.GetInstanceID();
    }

    private void OnDestroy()
    {
        _destroyed = true;
    }
}
