// SKELETON
public class GameModeAssetInfo
{
}
