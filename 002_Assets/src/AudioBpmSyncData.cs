using System.Collections.Generic;

/// <summary>
/// Beat points of a music track, in ticks; FindNextSyncPoint gives the first one at or after a time,
/// or -1 when none is left.
/// </summary>
public class AudioBpmSyncData
{
    public List<int> syncPoints = new List<int>();

    public int FindNextSyncPoint(int timeInTicks)
    {
        foreach (int point in syncPoints)
        {
            if (point >= timeInTicks)
            {
                return point;
            }
        }
        return -1;
    }
}
