/// <summary>Marks a component that shows its name as an annotation in the level tools.</summary>
public interface IAnnotationName
{
}
