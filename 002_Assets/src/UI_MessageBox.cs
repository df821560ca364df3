// SKELETON
public class UI_MessageBox
{
}
