// SKELETON
public interface IAIAmbushListener
{
}
