/*
 * Inspector-edited table of scan range, reveal range and duration, with one entry per scanner
 * level.
 */
using UnityEngine;

public class MineScannerLevelSettings : MonoBehaviour
{
    public MineScannerLevelSetting[] settings;
}

[System.Serializable]
public class MineScannerLevelSetting {
  public  float scanRange;
  public float revealRange;
  public float duration;

}
