// SKELETON
public class MentorHologram
{
}
