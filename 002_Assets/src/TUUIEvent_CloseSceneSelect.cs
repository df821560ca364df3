// SKELETON
public class TUUIEvent_CloseSceneSelect
{
}
