// SKELETON
public class DisplayNameValidator
{
}
