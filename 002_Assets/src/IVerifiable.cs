/// <summary>Marks a component whose set-up can be checked by the level tools.</summary>
public interface IVerifiable
{
}
