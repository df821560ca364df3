// SKELETON
public struct FnTu
{
}
