// SKELETON
public class LoginResponse
{
}
