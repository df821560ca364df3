/*
 * Forwards changes of named properties on the owner network user as Unity messages. Start retries
 * InitPropertyHandlers once per frame until the user's NetworkUserClientState exists, then
 * registers one change handler per m_events entry on the Character or Account container. Each
 * change reaches ChangePropertyHandler, which sends the entry's HandlerName to m_target or to this
 * object after two end-of-frame waits, sending upward through the hierarchy when m_sendUpwards is
 * set. OnDestroy unregisters the handles stored in m_propertyChangeHandlers.
 */
using System;
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using PropertySystem;

public class TUUIForwardPropertyEvent : MonoBehaviour
{
    public enum EPropertyContainer
    {
        Account,
        Character
    }

    [Serializable]
    private class TForwardEvent
    {
        /// <summary>
        /// Name passed to AddChangeHandler on the chosen container and used as the key in
        /// m_propertyChangeHandlers.
        /// </summary>
        public string PropertyName;
        /// <summary>
        /// Message name sent on a change; a null or empty name means the change is ignored.
        /// </summary>
        public string HandlerName;
        public EPropertyContainer Container = EPropertyContainer.Character;
    }

    /// <summary>
    /// Records which container a handle came from, because removal must go to that same container.
    /// </summary>
    private class ChangeHandlerHandle
    {
        public ChangeHandlerId? Handle;
        public EPropertyContainer Container = EPropertyContainer.Character;
    }

    [SerializeField]
    private TForwardEvent[] m_events;

    [SerializeField]
    private bool m_sendUpwards;

    /// <summary>
    /// Receives the messages; when null, this GameObject is used.
    /// </summary>
    [SerializeField]
    public GameObject m_target;

    private NetworkUserClient m_netUser;
    /// <summary>
    /// Limits the lookup warning to one log entry, although the lookup repeats every frame until it
    /// succeeds.
    /// </summary>
    private bool m_bNetworkUserErrorShown;

    /// <summary>
    /// Keyed by PropertyName, so a later entry with the same name replaces the stored handle.
    /// </summary>
    private Dictionary<string, ChangeHandlerHandle> m_propertyChangeHandlers = new Dictionary<string, ChangeHandlerHandle>();

	private IEnumerator Start ()
	{
        //wait until the property handlers have been initialised
        bool bInitialised = false;
        // Loops until InitPropertyHandlers returns true; if the user state never appears, this
        // coroutine keeps polling every frame.
        while (!bInitialised)
        {
            bInitialised = InitPropertyHandlers();
            yield return null;
        }
	}

    private void OnDestroy()
    {
        RemovePropertyHandlers();
    }    

    /// <summary>
    /// Initialise the property handlers
    /// </summary>
    /// <returns>Returns true if the property handlers have been initialised, false otherwise</returns>
    private bool InitPropertyHandlers()
    {
        bool success = false;

        // The network user is looked up once and cached, and the lookup is retried only while it
        // is still null.
        if (m_netUser == null)
        {
            try
            {
                //get the net user data
                m_netUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            }
            catch (Exception e)
            {
                if (!m_bNetworkUserErrorShown)
                {
                    Logging.Logger.Warning<UILog>(UILog.COMPONENTS, "Network user is null! " + e.ToString());
                }
                m_bNetworkUserErrorShown = true;
            }
        }

        if (m_netUser != null)
        {
            NetworkUserClientState netUserState = m_netUser.GetComponent<NetworkUserClientState>();
            // Returns false, to be retried next frame, until the user has a
            // NetworkUserClientState.
            if (netUserState)
            {
                for (int i = 0; i < m_events.Length; ++i)
                {
                    var evt = m_events[i];
                    // Null entries are skipped but keep their index, so event indices still match
                    // positions in m_events.
                    if (evt == null)
                        continue;

                    //create a local var to refer to so that eventIndex will stay consistent in the closure below
                    int eventIndex = i;

                    // Add property handlers
                    if (evt.Container == EPropertyContainer.Character)
                    {
                        var changeHandle = new ChangeHandlerHandle { Container = evt.Container };
                        changeHandle.Handle = netUserState.Character.AddChangeHandler(evt.PropertyName, (object container, StringBuilder propertyPath, object oldValue, object newValue) => ChangePropertyHandler(eventIndex, container, oldValue, newValue));

                        m_propertyChangeHandlers[evt.PropertyName] = changeHandle;
                    }
                    else if (evt.Container == EPropertyContainer.Account)
                    {
                        var changeHandle = new ChangeHandlerHandle { Container = evt.Container };
                        changeHandle.Handle = netUserState.Account.AddChangeHandler(evt.PropertyName, (object container, StringBuilder propertyPath, object oldValue, object newValue) => ChangePropertyHandler(eventIndex, container, oldValue, newValue));

                        m_propertyChangeHandlers[evt.PropertyName] = changeHandle;
                    }                   
                }

                // True once every non-null entry is registered, including when m_events is empty.
                success = true;
            }
        }

        return success;
	}

    private void ChangePropertyHandler(int eventIndex, object container, object oldValue, object newValue)
    {
        string handlerName = null;
        // The bounds check guards against an index that no longer fits m_events.
        if (m_events.Length > eventIndex && eventIndex >= 0)
        {
            handlerName = m_events[eventIndex].HandlerName;
        }

        // Propagate the property change event if we have a handler
        if (!string.IsNullOrEmpty(handlerName))
        {
            GameObject target = m_target != null ? m_target : gameObject;
            // Nothing is sent while the target is inactive; the change is dropped, not queued.
            if (target != null && target.activeInHierarchy)
            {
                // The coroutine runs on this component, not on the target.
                StartCoroutine(WaitFrameThenSend(handlerName, target));
            }
        }
    }

    /// <summary>
    /// Remove all of our property handlers
    /// </summary>
    private void RemovePropertyHandlers()
    {
        // Handlers are removed only if the cached user and its state still exist; otherwise the
        // dictionary is left untouched.
        if (m_netUser != null)
        {
            NetworkUserClientState netUserState = m_netUser.GetComponent<NetworkUserClientState>();
            if (netUserState)
            {
                foreach (var handler in m_propertyChangeHandlers)
                {
                    if (handler.Value != null)
                    {
                        if (handler.Value.Container == EPropertyContainer.Account)
                        {
                            // A missing handle is passed as the default ChangeHandlerId value.
                            netUserState.Account.RemoveChangeHandler(handler.Value.Handle.GetValueOrDefault());
                        }
                        else if (handler.Value.Container == EPropertyContainer.Character)
                        {
                            netUserState.Character.RemoveChangeHandler(handler.Value.Handle.GetValueOrDefault());
                        }
                    }
                }
                m_propertyChangeHandlers.Clear();
            }
        }
    }

    private IEnumerator WaitFrameThenSend(string funcName, GameObject obj)
    {
        // The two waits delay the message until the second end of frame after the change.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (m_sendUpwards)
            obj.SendMessageUpwards(funcName, SendMessageOptions.DontRequireReceiver);
        else
            obj.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
    }
}
