/*
 * Declares the input enums for actions, mouse actions, modifier bits, binding slots, name formats
 * and contexts. ActionIndex and MouseAction put None at -1 so real entries start at 0.
 * ActionIndex, MouseAction and InputContext each end with a member equal to their entry count.
 */
using System;

namespace InputToAction
{
	[Serializable]
	public enum ActionIndex
	{
		None = -1,
		Jump = 0,
		Transform,
		Weapon1,
		Weapon2,
		Weapon3,
		Equipment1,
		Equipment2,
		Equipment3,
		HolsterWeapon,
		Shield,
		Consumable,
		FireWeapon,
		FireSpecial,
		Nitro,
		LockOn,
		RadioMessageRepair,
		RadioMessageBackup,
		RadioMessageWait,
		RadioMessageFollow,
		RadioMessageHello,
		RadioMessageBye,
		RadioMessageThanks,
		RadioMessageSorry,
		RadioMessageTaunt,
		RadioMessageBattlecry,
		Horn,
		Group,
		Handbrake,
		TogglePauseMenu,
		Summon,
		BuffPanel,
		EquipmentToolTips,
		ToggleFreeMouseMode,
		TopDownCamera,
		PanCamera,
		ToggleDebugCamera,
		TransformationAction,
		SquadVoiceCommand,
		ShowScoreboard,
		YKey,
		NKey,
		ShowTierProgression,
		Escape,
		FireSpecialKey,
		TransformationActionKey,
		WeaponUp,
		WeaponDown,
		ToggleLastWeapon,
		MinimapZoomIn,
		MinimapZoomOut,
		ScanForEnergon,
		ContextInteraction,
		HeldItemInteraction,
		CameraZoomIn,
		CameraZoomOut,
		VehicleEquipment,
		EnterChat,
		/// <summary>
		/// ENUM_END is 57, the count of actions from Jump (0) to EnterChat (56), so new actions
		/// must go above it for it to stay a count.
		/// </summary>
		ENUM_END,
	}

	public enum MouseAction
	{
		None = -1,
		MouseLeft = 0,
		MouseRight,
		MouseUp,
		MouseDown,
		LeftMouseButton,
		RightMouseButton,
		MiddleMouseButton,
		MouseWheelUp,
		MouseWheelDown,
		/// <summary>
		/// NumMouseActions is 9, the count from MouseLeft (0) to MouseWheelDown (8).
		/// </summary>
		NumMouseActions,
	}

	/// <summary>
	/// The modifiers are single bits in a byte, so they can be combined; for example, LeftShift |
	/// RightAlt is 9.
	/// </summary>
	[EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
	public enum KeyModifiers : byte
	{
		None = 0,
		LeftShift = 1,
		RightShift = 2,
		LeftAlt = 4,
		RightAlt = 8,
	}

	public enum BindingKeySlot
	{
		action,
		leftKey,
		rightKey,
		upKey,
		downKey,
	}

	public enum ActionNameFormat
	{
		FullName,
		ShortName,
		Acronym,
	}

	public enum InputContext
	{
		None,
		InGame,
		Chat,
		FreeMouseMode,
		PauseMenu,
		OverviewMap,
		Scoreboard,
		NoInputWithPause,
		NoInputWithoutPause,
		TierProgression,
		/// <summary>
		/// NUM_CONTEXTS is 10, counting None (0) through TierProgression (9).
		/// </summary>
		NUM_CONTEXTS,
	}
}
