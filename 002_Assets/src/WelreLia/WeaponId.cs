/*
 * Weapon ids that rise by one per entry, starting from ArmBlades at 822738945.
 */
namespace WelreLia
{
  public enum WeaponId
  {
    ArmBlades = 822738945,
    Artillery = 822738946,
    Axe = 822738947,
    BeamGun = 822738948,
    BlasterRifle = 822738949,
    EnergyGloves = 822738950,
    GrenadeLauncher = 822738951,
    Hammer = 822738952,
    LaserRifle = 822738953,
    MineDeployer = 822738954,
    Minigun = 822738955,
    MissileLauncher = 822738956,
    Pistols = 822738957,
    PulseBlaster = 822738958,
    RocketLauncher = 822738959,
    Saws = 822738960,
    Shotgun = 822738961,
    SMGs = 822738962,
    SniperRifle = 822738963,
    SurgeCannon = 822738964,
    Sword = 822738965,
    VaporGun = 822738966,
    /// <summary>
    /// VehicleWeapon is the twenty-third entry, so it is 822738945 plus 22, which is 822738967, the
    /// highest value.
    /// </summary>
    VehicleWeapon = 822738967
  }
}
