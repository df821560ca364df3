// SKELETON
public class PlayerData
{
}
