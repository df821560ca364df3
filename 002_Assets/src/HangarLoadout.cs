// SKELETON
public class HangarLoadout
{
}
