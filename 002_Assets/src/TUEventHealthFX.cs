// SKELETON
public class TUEventHealthFX
{
}
