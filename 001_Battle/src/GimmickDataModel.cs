/// <summary>
/// Record of a gimmick's category, name and comment strings together with its category id and three
/// integer values.
/// </summary>
public class GimmickDataModel
{
    public int id;
    public string gimmick_category_name;
    public string gimmick_name;
    public string gimmick_comment;
    public int gimmick_category_id;
    public int gimmick_value1;
    public int gimmick_value2;
    public int gimmick_value3;
}
