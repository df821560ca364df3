/// <summary>Which NPC a spawner or spawn area makes.</summary>
public class NPCTypes
{
    public int npc;
}
