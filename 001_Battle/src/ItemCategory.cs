/// <summary>
/// The upper-case names are aliases that share the values of earlier members.
/// </summary>
public enum ItemCategory
{
	StaminaItem,
	GachaTicket,
	WeaponGachaTicket,
	TreasureGachaTicket,
	SkinExchangeTicket,
	VipPoint,
	ItemDrop,
	ExpDrop,
	AutoBsttle,
	EXP_UP_TIKET,
	DROP_RATE_UP_ITEM = ItemDrop,
	EXP_UP_ITEM = ExpDrop,
	AUTO_BATTLE = AutoBsttle,
	TICKET_GACHASCOUT = GachaTicket,
	WEAPON_GACHA_TICKET = WeaponGachaTicket
}
