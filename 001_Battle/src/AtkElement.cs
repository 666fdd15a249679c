public enum AtkElement
{
	/// <summary>
	/// The values run from 0 to 3 in the order declared, so reordering the members changes every
	/// cast or stored value.
	/// </summary>
	Slash,
	Smash,
	Shot,
	Magic
}
