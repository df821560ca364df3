// SKELETON
public class AudioSourceWrapper
{
}
