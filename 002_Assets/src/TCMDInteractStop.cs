// SKELETON
public class TCMDInteractStop
{
}
