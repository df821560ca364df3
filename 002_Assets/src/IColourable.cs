/// <summary>Something that carries a colour tint.</summary>
public interface IColourable
{
}
