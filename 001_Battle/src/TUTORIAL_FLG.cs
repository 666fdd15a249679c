/// <summary>
/// Tutorial steps in order, from StartAlert (0) to End (5).
/// </summary>
public enum TUTORIAL_FLG
{
	StartAlert,
	StartWindow,
	IconSelect,
	UseJP,
	AboutJP,
	End
}
