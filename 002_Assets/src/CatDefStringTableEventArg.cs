// SKELETON
public class CatDefStringTableEventArg
{
}
