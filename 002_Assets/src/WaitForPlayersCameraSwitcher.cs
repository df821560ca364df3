/*
 * Turns the WaitForPlayersCameraComponent on this object on when the client application state
 * changes to IN_GAME. It subscribes to that event while enabled and unsubscribes when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(WaitForPlayersCameraComponent))]
public class WaitForPlayersCameraSwitcher : MonoBehaviour
{
    void OnEnable()
    {
        ClientApplication.OnClientApplicationStateChanged += OnGameStateChanged;
    }

    void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged -= OnGameStateChanged;
    }

    public void OnGameStateChanged(ClientApplication.ClientState e_state)
    {
        // All other states are ignored, and nothing here ever disables the camera component.
        if(e_state == ClientApplication.ClientState.IN_GAME)
        {
            GetComponent<WaitForPlayersCameraComponent>().enabled = true; //turn on the other one
        }
    }
}
