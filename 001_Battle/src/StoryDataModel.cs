/// <summary>
/// ストーリー　サブストーリー情報
/// </summary>
public class StoryDataModel
{
/// <summary>
/// type is 1 for a main story and 0 for a sub story.
/// </summary>
public int			id;					//ストーリーID.
public int			facility_id;		//施設ID
public int			type;				//メインクエスト（１）とサブクエスト（０）を識別.
public int			unlock_quest_id;	//親となる解放条件のクエストID.
public string		name;				//ストーリー名
public string		image;				//クエスト内画像
}
