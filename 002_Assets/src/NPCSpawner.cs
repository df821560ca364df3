// SKELETON
public class NPCSpawner
{
}
