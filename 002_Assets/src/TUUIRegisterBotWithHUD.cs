/*
 * When it starts, dispatches a TrackBotOnHUDEvent that carries the spine bone of this object's
 * PlayerControl and the assigned terrain. Update does nothing.
 */
using uLink;
using UnityEngine;

public class TUUIRegisterBotWithHUD : UnityEngine.MonoBehaviour
{
    public Terrain terrain;

    // Use this for initialization
    void Start()
    {
        TrackBotOnHUDEvent newTrackingEvent = new TrackBotOnHUDEvent();

        // A PlayerControl must be on the same GameObject, or the next line fails.
        PlayerControl botParent = GetComponent<PlayerControl>();
        
        newTrackingEvent.botSpine = botParent.SpineBaseBone();
        newTrackingEvent.terrain = terrain;

        EventDispatcher.instance.DispatchEvent(newTrackingEvent, true);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
