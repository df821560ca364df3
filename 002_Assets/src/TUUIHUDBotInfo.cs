/*
 * Subscribes InstantiateBot to BotCreated events in Start and unsubscribes it on destroy;
 * InstantiateBot and Update have empty bodies, so the healthbar and shieldbar references are not
 * used here.
 */
using UnityEngine;

public class TUUIHUDBotInfo : MonoBehaviour
{
    // Fields
    public GameObject healthbar;
    public GameObject shieldbar;

    // Methods
    private void Start()
    {
        EventDispatcher.instance.AddEventListener(this, new EventDispatcher.EventDelegate<BotCreated>(this.InstantiateBot));
    }

    private void InstantiateBot(BotCreated m)
    {
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<BotCreated>(new EventDispatcher.EventDelegate<BotCreated>(this.InstantiateBot));
    }
}
