// SKELETON
public class QuickMatchRequestSent
{
}
