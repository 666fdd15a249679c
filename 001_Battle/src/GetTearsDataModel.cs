/// <summary>
/// Record mapping rarety to tears and skin_tears integer amounts.
/// </summary>
public class GetTearsDataModel
{
    public int id;
    public int rarety;
    public int tears;
    public int skin_tears;
}
