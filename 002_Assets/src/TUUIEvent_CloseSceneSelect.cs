/// <summary>The ground bridge's selection tooltip was closed.</summary>
public class TUUIEvent_CloseSceneSelect : TUUIEvent
{
}
