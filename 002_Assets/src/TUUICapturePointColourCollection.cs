// SKELETON
public class TUUICapturePointColourCollection
{
}
