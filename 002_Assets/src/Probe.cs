// SKELETON
public class Probe
{
}
