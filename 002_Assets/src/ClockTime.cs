/// <summary>
/// Stores a duration split into hours, minutes and seconds; setting seconds to 3725 gives 1, 2 and
/// 5, shown as "01:02:05", and reading seconds returns only that remainder.
/// </summary>
struct ClockTime
{
    int _hours;
    int _minutes;
    int _seconds;

    public override string ToString()
    {
        return _hours.ToString("D2") + ":" + _minutes.ToString("D2") + ":" + _seconds.ToString("D2");
    }

    public int seconds
    {
        get { return _seconds; }
        set
        {
            _hours = value / 3600;
            _minutes = (value - (_hours * 3600)) / 60;
            _seconds = value - ((_hours * 3600) + (_minutes * 60));
        }
    }

    public int hours
    {
        get { return _hours; }
    }

    public int minutes
    {
        get { return _minutes; }
    }
}
