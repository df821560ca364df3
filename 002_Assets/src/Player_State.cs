// SKELETON
public enum Player_State
{
}
