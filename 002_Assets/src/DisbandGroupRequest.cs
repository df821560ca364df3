// SKELETON
public class DisbandGroupRequest
{
}
