// SKELETON
namespace WelreLia
{
    public class Faction
    {
    }
}
