// SKELETON
public interface IEnergonStoreComponent
{
}
