/// <summary>
/// Record of an id, a name and an unlock_board_id integer.
/// </summary>
public class CraftBoardDataModel
{
    public int id;
    public string name;
    public int unlock_board_id;
}
