// SKELETON
public class Chd<T1, T2>
{
}
