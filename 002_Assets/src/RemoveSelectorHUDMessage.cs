// SKELETON
public class RemoveSelectorHUDMessage
{
}
