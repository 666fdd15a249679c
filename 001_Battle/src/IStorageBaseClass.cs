/// <summary>
/// save and load must write and read the same fields in the same order, or the stream misaligns.
/// </summary>
public interface IStorageBaseClass
{
	void save(System.IO.BinaryWriter writer);
	void load(System.IO.BinaryReader reader);
}
