// SKELETON
public class CockpitCookerClientPlugin
{
}
