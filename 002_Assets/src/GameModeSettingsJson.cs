// SKELETON
public class GameModeSettingsJson
{
}
