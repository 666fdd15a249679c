/// <summary>
/// Record placing an index on a craft_board_id with two types, a value and unlock_jp.
/// </summary>
public class GiftDataModel
{
    public int id;
    public int index;
    public int craft_board_id;
    public int type1;
    public int type2;
    public int value;
    public int unlock_jp;
}
