// SKELETON
public class Global
{
}
