// SKELETON
public class ClockTimeStamp
{
}
