/*
 * Test component: instances with dispatcher set send a TestUIEvent every frame, while the others
 * get a unique name, log each event they receive and destroy themselves soon after starting.
 */
using System;
using UnityEngine;
using Logging;

public class TUUIEventSystemTest : MonoBehaviour
{
    private class TestUIEvent : GameEvent { }
    static int index = 0;
    int nCounter;
    public bool dispatcher;

    // Use this for initialization
	void Start ()
	{
	    name = "test" + index++;
	    // Integer Range excludes the max, so nCounter is 1 or 2 and the object is destroyed on its
	    // second or third Update.
	    nCounter = UnityEngine.Random.Range(1,3);
        if (!dispatcher)
        {
            int i = 0;
            EventDispatcher.instance.AddEventListener<TestUIEvent>(this, e =>
            {
                i++;
                OnTestEvent(e);
            });
        }
	}

    // Update is called once per frame
    void Update()
    {
        if (dispatcher)
        {
            EventDispatcher.instance.DispatchEvent(new TestUIEvent(), true);
        }
        else if (nCounter-- <= 0)
        {
            Logger.Info(UILog.TEST, "object " + gameObject.name + " destroyed");
            GameObject.Destroy(gameObject);
        }
    }

    private void OnTestEvent(TestUIEvent e)
    {
        Logger.Info(UILog.TEST, "OnTestEvent " + name);
    }
}
