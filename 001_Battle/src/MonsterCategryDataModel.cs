/// <summary>
/// モンスターカテゴリ
/// </summary>
public class MonsterCategryDataModel
{
		/// <summary>
		/// Monster category row keyed by id.
		/// </summary>
		public int			id;			//カテゴリID
		public string		name;		//カテゴリ名
}
