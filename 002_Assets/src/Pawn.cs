// SKELETON
public class Pawn
{
}
