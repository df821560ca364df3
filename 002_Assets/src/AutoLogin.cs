// SKELETON
public class AutoLogin
{
}
