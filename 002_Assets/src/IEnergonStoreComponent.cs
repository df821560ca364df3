/// <summary>A component that stores energon of a kind.</summary>
public interface IEnergonStoreComponent
{
    EnergonValue GetEnergonType();
}
