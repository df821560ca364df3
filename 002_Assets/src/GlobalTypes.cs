/// <summary>Types shared by the HUD and the module data.</summary>
public static class GlobalTypes
{
    public static class ModuleSlot
    {
        public enum ModuleCategory
        {
            None,
            Offensive,
            Defensive,
            Utility,
        }
    }
}
