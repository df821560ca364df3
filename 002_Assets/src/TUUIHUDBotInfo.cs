using UnityEngine;

public class TUUIHUDBotInfo : MonoBehaviour
{
    // Fields
    public GameObject healthbar;
    public GameObject shieldbar;

    // Methods
    private void Start()
    {
        // The handler is empty; the listener is removed again in OnDestroy.
        Creb.instance.AddEventListener(this, new Creb.EventDelegate<BotCreated>(this.InstantiateBot));
    }

    private void InstantiateBot(BotCreated m)
    {
    }

    private void Update()
    {
    }

    private void OnDestroy()
    {
        Creb.instance.RemoveEventListener<BotCreated>(new Creb.EventDelegate<BotCreated>(this.InstantiateBot));
    }
}
