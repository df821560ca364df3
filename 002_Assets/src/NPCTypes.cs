// SKELETON
public class NPCTypes
{
}
