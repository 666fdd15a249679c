public enum GachaDetailType
{
	/// <summary>
	/// Numbering starts at 1; zero matches no type.
	/// </summary>
	One = 1,
	Ten,
	PayOne,
	PayTen,
	Step2,
	Step4
}
