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
	TICKET_GACHASCOUT = GachaTicket,
	WEAPON_GACHA_TICKET = WeaponGachaTicket
}
