/*
 * Plays an audio event through the audio manager when the component receives OnInput while enabled
 * and set to that trigger, and logs a warning instead if no event name is set; the OnSubmit
 * trigger is not handled here.
 */
using UnityEngine;

public class TUUIInputSound : MonoBehaviour
{
    public enum Trigger
    {
        OnInput,
        OnSubmit,
    }

    public string fabricAudioEvent;
    public Trigger trigger;
    public float volume = 1f;
    public float pitch = 1f;

    void OnInput()
    {
        if (enabled && trigger == Trigger.OnInput)
        {
            if (string.IsNullOrEmpty(fabricAudioEvent))
            {
                Logging.Logger.Warning(UILog.INTERNAL, "TUUIInputSound fabricAudioEvent is null! gameObject=" + gameObject.name);
            }
            else
            {
                AudioManager.PostEvent(fabricAudioEvent, null);
            }
        }
    }
}
