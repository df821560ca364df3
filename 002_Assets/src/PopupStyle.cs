/*
 * Popup style choices, aliased globally as TUUITooltipType, numbered from zero in declared order.
 */
global using TUUITooltipType = PopupStyle;
public enum PopupStyle {
	Default,
	Groundbridge,
	Weapon,
	GroundbridgeTier,
	ChatRightClick,
	GroundbridgeModeSelect,
	DefaultSmall,
	XP,
	PlayerWaiting,
	DefaultXS,
	FriendOptions,
	Equipment,
	Items,
	BotClass,
	Achievements,
	SubSystem,
}
