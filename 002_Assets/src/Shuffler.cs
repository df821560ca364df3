// SKELETON
public class Shuffler<T>
{
}
