/// <summary>
/// Record of one gift_index with start, division and keygift values and six numbered connect_id
/// slots.
/// </summary>
public class GiftMapDataModel
{
    public int id;
    public int gift_index;
    public int start;
    public int division;
    public int keygift;
    public int connect_id1;
    public int connect_id2;
    public int connect_id3;
    public int connect_id4;
    public int connect_id5;
    public int connect_id6;
}
