public enum ArrowCreateType
{
	/// <summary>
	/// The only member has value 0, so a default value of this type selects it.
	/// </summary>
	NOT_EVOLUATION_ARTIFACT_LIST
}
