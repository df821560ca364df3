// SKELETON
public enum ClientEventFlag
{
}
