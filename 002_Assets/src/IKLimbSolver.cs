// SKELETON
public class IKLimbSolver
{
}
