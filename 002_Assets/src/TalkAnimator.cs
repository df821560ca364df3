using UnityEngine;

public class TalkAnimator : MonoBehaviour {
  public AudioSource target;

  public int frame { get; private set; }

  private float[] samples;
  private int numSamples = 1024;

  // RMS to DB conversion is dependent upon a reference amplitude.
  // since we only care about a dynamic change, we can go ahead 
  // and make this value whatever we want.
  private float refValue = 0.1f;

  //how quickly the frame animation is allowed to change
  public float changeTime = 0.05f;
  private float lastChange;
  private int targetFrame = 0;

  /// <summary>
  /// Frame i is chosen for the first threshold above the level in dB, so the last entry of 100
  /// catches loud audio. For example, 1.5 dB is below 2.0 and gives frame 3.
  /// </summary>
  public float[] frameToDBThreshold = new float[] { -3.0f, -0.5f, 1.0f, 2.0f, 2.6f, 4.0f, 100.0f };

  // Use this for initialization
  void Start() {
    frame = 0;
    targetFrame = 0;
    samples = new float[numSamples];
  }

  void Update() {
    if (target != null && target.enabled && target.isPlaying) {
      float rms = GetAudioRMS();
      float db = RMStoDB(rms);

      for (int i = 0; i < frameToDBThreshold.Length; ++i) {
        if (db < frameToDBThreshold[i]) {
          targetFrame = i;
          break;
        }
      }
    } else {
      // we clear the steady-state frame number once the audio playback is finished
      targetFrame = 0;
    }

    // At most one step per changeTime. The mouth opens one frame at a time and closes by two while
    // more than two above the target, so it shuts faster than it opens. Target 0 snaps it shut.
    if (Time.time > (lastChange + changeTime)) {
      lastChange = Time.time;
      if (targetFrame == 0) {
        frame = 0;
      } else {
        if (frame < targetFrame) {
          frame += 1;
        } else if (frame > targetFrame) {
          if ((frame - targetFrame) > 2) {
            frame -= 2;
          } else {
            frame -= 1;
          }
        }
      }
    }

    // set the animation frame for the flipbook
    UiDataStore.instance.SetValue<string>("MentorChat.Frame", (frame + 1).ToString());
  }


  private float GetAudioRMS() {
    // Get the raw signal values 
    target.GetOutputData(samples, 0);

    // find the sum of all samples squared
    float sum = 0.0f;
    for (int i = 0; i < numSamples; ++i) {
      sum += samples[i] * samples[i];
    }

    // find the root mean square
    return Mathf.Sqrt(sum / numSamples);
  }

  private float RMStoDB(float rms) {
    // Because refValue is 0.1, an RMS of 0.1 gives 0 dB and 1.0 gives 10 dB. Silence gives
    // log10(0), which is negative infinity, and that maps to frame 0.
    return 10.0f * Mathf.Log10(rms / refValue);
  }
}
