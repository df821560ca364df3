// SKELETON
public class HangarConfirmation
{
}
