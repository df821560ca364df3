// SKELETON
public interface INetworkInfo
{
}
