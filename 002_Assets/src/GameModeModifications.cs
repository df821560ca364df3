// SKELETON
public class GameModeModifications
{
}
