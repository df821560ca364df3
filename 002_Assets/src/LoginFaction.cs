// SKELETON
public class LoginFaction
{
}
