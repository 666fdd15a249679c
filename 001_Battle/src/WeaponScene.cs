/// <summary>
/// Weapon screen modes: equip, strength, exchange, their material steps, and sell.
/// </summary>
public enum WeaponScene
{
	Equip,
	Strength,
	StrengthMaterial,
	Exchange,
	ExchangeMaterial,
	Sell
}
