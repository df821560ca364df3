/*
 * Turns each drop onto this object into a TUUIEvent_Drop dispatched through EventDispatcher.
 */
using UnityEngine;

public class TUUIDragDropSurface : MonoBehaviour
{
    private void OnDrop(GameObject go)
    {
        EventDispatcher.instance.DispatchEvent(new TUUIEvent_Drop(gameObject, go), true);
    }

    public class TUUIEvent_Drop : TUUIEvent
    {
        public GameObject dropObject;
        public GameObject dropSurface;

        /// <summary>
        /// The surface comes first in the arguments and the dropped object second.
        /// </summary>
        public TUUIEvent_Drop(GameObject srcSurface, GameObject srcDropped)
        {
            this.dropSurface = srcSurface;
            this.dropObject = srcDropped;
        }
    }
}
