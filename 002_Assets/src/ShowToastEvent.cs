// SKELETON
public class ShowToastEvent
{
}
