/// <summary>Kinds of energon a store holds.</summary>
public enum EnergonValue
{
    Blue,
    Red,
}
