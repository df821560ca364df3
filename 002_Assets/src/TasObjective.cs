// SKELETON
public class TasObjective
{
}
