// SKELETON
public interface Cjq
{
}
