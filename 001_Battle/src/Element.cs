global using Element = Battle.Element;

namespace Battle
{
	public enum Element
	{
		None,
		Fire,
		Water,
		Earth,
		Light,
		Dark,
		/// <summary>
		/// Upper-case aliases share values: WIND equals Earth and SHINE equals Light.
		/// </summary>
		NONE = None,
		FIRE = Fire,
		WATER = Water,
		WIND = Earth,
		SHINE = Light
	}
}
