// SKELETON
public class LoginPanel
{
}
