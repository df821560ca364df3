// SKELETON
public class UIPopup_TU_StatInfo
{
}
