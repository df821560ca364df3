// SKELETON
public class ProgressionDataOwner
{
}
