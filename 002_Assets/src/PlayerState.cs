/*
 * Packs a player's state into one uint. Bits 0-1 hold the robot weapon index and bits 2-3 the
 * module index. Single-bit flags run from 0x10 to 0x1000. Each Set method sets or clears its bit
 * through SetBits and ClearBits, and each Get or Is method masks it through TestBits. Set and Get
 * replace or expose the whole word.
 */
global using PlayerStateFlags = PlayerState;
using Logging;

public class PlayerState {
  /// <summary>
  /// Each index field is two bits wide, so it holds values 0-3. The weapon field starts at bit 0
  /// and the module field at bit 2.
  /// </summary>
  const int PlayerState_WeaponBitShift = 0;
  const int PlayerState_ModuleBitShift = 2;
  public const uint PlayerStateFlags_WeaponBit1 = 0x00000001; //0b000000000000000001;
  public const uint PlayerStateFlags_WeaponBit2 = 0x00000002; //0b000000000000000010;
  public const uint PlayerStateFlags_ModuleBit1 = 0x00000004; //0b000000000000000100;
  public const uint PlayerStateFlags_ModuleBit2 = 0x00000008; //0b000000000000001000;
  public const uint PlayerStateFlags_IsRobot = 0x00000010; //0b000000000000010000;
  public const uint PlayerStateFlags_RobotWeaponDeployed = 0x00000020; //0b000000000000100000;
  public const uint PlayerStateFlags_VehicleWeaponDeployed = 0x00000040; //0b000000000001000000;
  public const uint PlayerStateFlags_Aiming = 0x00000080; //0b000000000010000000;
  public const uint PlayerStateFlags_Grounded = 0x00000100; //0b000000000100000000;
  public const uint PlayerStateFlags_HoldingFire = 0x00000200; //0b000000001000000000;
  public const uint PlayerStateFlags_SniperScopeActive = 0x00000400; //0b000000010000000000;
  public const uint PlayerStateFlags_DeadDisableCollision = 0x00000800; //0b000000100000000000;
  public const uint PlayerStateFlags_PerformTransformationAction = 0x00001000; //0b000001000000000000;
  /// <summary>
  /// 13 covers bits 0 through 12, since the highest flag, 0x1000, is bit 12.
  /// </summary>
  public const int PlayerStateFlags_BitsUsed = 13;// Not sure where to place this, but I need to limit the number of bits being used for this value.
  /// <summary>
  /// This mask, 0xF, spans both index fields. It is cleared before new indices are ORed in, so old
  /// index bits cannot combine with new ones.
  /// </summary>
  public const uint PlayerStateFlags_ClearWeaponModuleBits = PlayerStateFlags_WeaponBit1 | PlayerStateFlags_WeaponBit2 |
                                                             PlayerStateFlags_ModuleBit1 | PlayerStateFlags_ModuleBit2;
                                                             //0b00000000001111;

  uint m_State;
  public PlayerState(uint value) {
    m_State = value;
  }
  void ToggleBit(uint bit) {
    m_State ^= bit;
  }
  void SetBits(uint bit) {
    m_State |= bit;
  }
  void ClearBits(uint bit) {
    m_State &= ~bit;
  }
  /// <summary>
  /// The result is the masked bits rather than a bool, so callers compare it against 0.
  /// </summary>
  uint TestBits(uint bit) {
    return m_State & bit;
  }
  public void Set(uint newState) {
    // This overwrites every flag and both index fields at once.
    m_State = newState;
  }
  public uint Get() {
    return m_State;
  }
  public void SetForm(bool isRobot) {
    if (isRobot) {
      SetBits(PlayerStateFlags_IsRobot);
    }
    else {
      ClearBits(PlayerStateFlags_IsRobot);
    }
  }
  public void SetPerformTransformationAction(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_PerformTransformationAction);
    }
    else {
      ClearBits(PlayerStateFlags_PerformTransformationAction);
    }
  }
  public bool PerformTransformationAction() {
    return TestBits(PlayerStateFlags_PerformTransformationAction) != 0;
  }
  public bool IsInVehicleForm() {
    // Vehicle form is simply the IsRobot bit being clear, so a state of 0 means vehicle form.
    return TestBits(PlayerStateFlags_IsRobot) == 0;
  }
  public bool IsInRobotForm() {
    return TestBits(PlayerStateFlags_IsRobot) != 0;
  }
  public void SetRobotWeaponDeployed(int weaponIndex, int moduleIndex) {
    // Passing -1 undeploys: the deployed flag and both index fields are cleared.
    if (weaponIndex == -1) {
      ClearBits(PlayerStateFlags_RobotWeaponDeployed);
      ClearBits(PlayerStateFlags_ClearWeaponModuleBits);
    }
    else {
      // An out-of-range module index is logged and replaced by 0, and the weapon is still
      // deployed.
      if (moduleIndex > 2) {
        Logger.Error(GameLog.PLAYER,"PlayerState::SetRobotWeaponDeployed nModuleIndex: " + moduleIndex + " is invalid");
        moduleIndex = 0;
      }
      // An out-of-range weapon index is logged and leaves the state untouched.
      if (weaponIndex > 2) {
        Logger.Error(GameLog.PLAYER,"PlayerState::SetRobotWeaponDeployed nWeaponIndex: " + weaponIndex + " is invalid");
      }
      else {
        SetBits(PlayerStateFlags_RobotWeaponDeployed);
        ClearBits(PlayerStateFlags_ClearWeaponModuleBits);

        //Set the weapon index bits
        var wIndex = (uint)weaponIndex;
        // For weapon 1 and module 2 the low bits become 0x20 | 0x1 | (2 << 2) = 0x29.
        m_State = m_State | (wIndex << PlayerState_WeaponBitShift);

        // Set the module index bits
        var mIndex = (uint)moduleIndex;
        m_State = m_State | (mIndex << PlayerState_ModuleBitShift);
      }
    }
  }
  public int GetRobotWeaponState() {
    if (TestBits(PlayerStateFlags_RobotWeaponDeployed) != 0) {
      // No shift is needed because the weapon field starts at bit 0.
      int weaponIndex = (int)m_State & 0x0003;
      return weaponIndex;
    }
    // This returns -1 whenever the deployed flag is clear, even if index bits were written through
    // Set.
    return -1; // Not deployed.
  }
  public int GetRobotModuleState() {
    if (TestBits(PlayerStateFlags_RobotWeaponDeployed) != 0) {
      // The cast binds first and >> before &, so this reads (state >> 2) & 3.
      int moduleIndex = (int)m_State >> PlayerState_ModuleBitShift & 0x0003;
      return moduleIndex;
    }
    return -1; // Not deployed.
  }
  public void SetVehicleWeaponDeployed(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_VehicleWeaponDeployed);
    }
    else {
      ClearBits(PlayerStateFlags_VehicleWeaponDeployed);
    }
  }
  public bool GetVehicleWeaponDeployed() {
    if (TestBits(PlayerStateFlags_VehicleWeaponDeployed) != 0) {
      return true;
    }
    return false;
  }
  public void SetAiming(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_Aiming);
    }
    else {
      ClearBits(PlayerStateFlags_Aiming);
    }
  }
  public bool GetAiming() {
    if (TestBits(PlayerStateFlags_Aiming) != 0) {
      return true;
    }
    return false;
  }
  public void SetGrounded(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_Grounded);
    }
    else {
      ClearBits(PlayerStateFlags_Grounded);
    }
  }
  public bool GetGrounded() {
    if (TestBits(PlayerStateFlags_Grounded) != 0) {
      return true;
    }
    return false;
  }
  public void SetHoldingFire(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_HoldingFire);
    }
    else {
      ClearBits(PlayerStateFlags_HoldingFire);
    }
  }
  public bool GetHoldingFire() {
    return TestBits(PlayerStateFlags_HoldingFire) != 0;
  }
  public void SetSniperScopeActive(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_SniperScopeActive);
    }
    else {
      ClearBits(PlayerStateFlags_SniperScopeActive);
    }
  }
  public bool GetSniperScopeActive() {
    return TestBits(PlayerStateFlags_SniperScopeActive) != 0;
  }
  public void SetDeadDisableCollision(bool value) {
    if (value) {
      SetBits(PlayerStateFlags_DeadDisableCollision);
    }
    else {
      ClearBits(PlayerStateFlags_DeadDisableCollision);
    }
  }
  public bool GetDeadDisableCollision() {
    return TestBits(PlayerStateFlags_DeadDisableCollision) != 0;
  }
}
