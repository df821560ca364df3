/// <summary>The HUD's module (buff) information changed.</summary>
public class ModuleInfoUpdatedEventArg : TUUIEvent
{
}
