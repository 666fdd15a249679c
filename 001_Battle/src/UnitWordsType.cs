/// <summary>
/// Line triggers numbered from 1: time of day, taps, raid and acquisition.
/// </summary>
public enum UnitWordsType
{
	Morning = 1,
	Noon,
	Night,
	MidNight,
	Tap1,
	Tap2,
	Tap3,
	RaidBefore,
	Raid,
	NewGet,
	AddGet
}
