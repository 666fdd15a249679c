/// <summary>
/// エリア
/// </summary>
public class AreaDataModel
{
/// <summary>
/// Row of the area table, keyed by id; MapDataModel.area_id and FacilityDataModel.area_id hold this
/// id.
/// </summary>
public int				id;			//ID
public string			name;		//名前
}
