using UnityEngine;


/// <summary>
/// Holds the prefabs GachaItemManager.Result picks between: the normal result or the guild result.
/// </summary>
public class GachaItemObjects : Singleton<GachaItemObjects> {

	/// <summary>
	/// 通常ガチャのリザルト
	/// </summary>
	public GameObject Result; 
	/// <summary>
	/// ギルド宝物イベントのリザルト
	/// </summary>
	public GameObject GuildResult; 
	/// <summary>
	/// リザルトインスタンス時に生成する余計なカメラ
	/// </summary>
	public GameObject ResultCamera; 

}
