public class AdventureTypeController
{
	// Saved as "ScenarioType" for the adventure scene; 3 is a multi event scenario
	public enum AdventureType
	{
		EventAdventure = 3
	}
}
