// SKELETON
public class PlayerProgressController
{
}
