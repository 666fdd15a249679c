/// <summary>
/// ゾーンで使用するミッション
/// </summary>
public class ZoneMissionDataModel
{
/// <summary>
/// Zone mission; type picks the condition and value is its single parameter.
/// </summary>
public int			id;				// ミッションのID.
public int			zone_id;		// ゾーンID.
public string		summery;		// ミッション概要文.
public int			type;			// ミッションタイプ.
public int			value;			// ミッション値.
}
