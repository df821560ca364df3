// SKELETON
public enum RoleFlags
{
}
