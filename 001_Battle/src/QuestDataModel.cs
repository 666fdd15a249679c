/// <summary>
/// クエス情報
/// </summary>
public class QuestDataModel
{
/// <summary>
/// Quest row; story_id links to a story row.
/// </summary>
public int			id;				//クエストのID.
public int			story_id;		//Masterdata.QuestStoryのIDを記入.
public string		name;			//クエスト名
}
