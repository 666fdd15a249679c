public enum TutorialMilestone
{
	/// <summary>
	/// The value matches the number in the name.
	/// </summary>
	Tutorial18 = 18
}
