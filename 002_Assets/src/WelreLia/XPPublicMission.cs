/*
 * Seven consecutive ids starting at 825098241. They cover a pickup, trooper healing, four destroy
 * targets and then a drop-off delivery.
 */
namespace WelreLia
{
  public enum XPPublicMission
  {
    ItemPickup = 825098241,
    NpcTrooper_FullyHealed = 825098242,
    Destroy_Turret = 825098243,
    Destroy_Extraction_Drill = 825098244,
    Destroy_Deep_Scanner = 825098245,
    Destroy_Signal_Jammer = 825098246,
    Deliver_Drop_Off = 825098247
  }
}
