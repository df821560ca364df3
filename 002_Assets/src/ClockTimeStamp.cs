/// <summary>A span of whole seconds, shown as hours, minutes and seconds ("01:02:03").</summary>
public struct ClockTimeStamp
{
    public int seconds;

    public override string ToString()
    {
        int s = seconds < 0 ? 0 : seconds;
        return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, (s / 60) % 60, s % 60);
    }
}
