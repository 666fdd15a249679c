/*
 * Lobby update kinds, from ChangeRoomSetting (1) to ChangeWeapon (6).
 */
namespace BattleLobby
{
	public enum SendInfomationType
	{
		None,
		ChangeRoomSetting,
		ChangeQuest,
		ChangeUnit,
		ChangeAccessory,
		AppointmentLeader,
		ChangeWeapon
	}
}
