// SKELETON
public enum TutorialStage
{
}
