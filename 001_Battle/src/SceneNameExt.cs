/*
 * Turns SCENE_NAME and HEADER_NAME values into display strings by indexing fixed arrays with the
 * enum's integer value, so each array's order must match its enum's order. It also provides the
 * enum name and a definedness check.
 */
using UnityEngine;

public static class SceneNameExt
{
	/// <summary>
	/// Returns the enum identifier, not the display text.
	/// </summary>
	public static string GetSceneName( this SCENE_NAME scene )
	{
		return scene.ToString();
	}

	/// <summary>
	/// The array has 25 entries, and the last ten are empty. Any (int)scene outside 0–24 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static string GetUISceneName( SCENE_NAME scene )
	{
		string[] arrScene =
		{
			"ロゴ",
			"タイトル",
			"ホーム",
			"ローディング",
			"バトル",
			"ストーリー",
			"イベント",
			"ユニット",
			"ユニット",
			"ショップ",
			"ショップ",
			"ジョブクラフト",
			"アドベンチャー",
			"戦闘前ロビー",
			"その他",
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,

		};

		// For example, a scene whose integer value is 2 gives "ホーム".
		return arrScene[(int)scene];
	}

	/// <summary>
	/// Checks a raw integer against SCENE_NAME before it is cast.
	/// </summary>
	public static bool IsDefined( int num )
	{
		return System.Enum.IsDefined( typeof( SCENE_NAME ), num );
	}

	public static string GetHeaderName(HEADER_NAME type)
	{
		// The array has 38 entries (indices 0–37). It is rebuilt on every call, so even index 0
		// needs GameManager's Config.serverConfig to be loaded, because entry 35 is read from it.
		var arrScene = new string[34 + 4]
		{
			"ロゴ",//0
			"タイトル",//1
			"ホーム",//2
			"ローディング",//3
			"バトル",//4
			"ストーリー",//5
			"イベント",//6
			"クエスト選択",//7 ソロクエストをクエストルーム
			"ルーム一覧",//8
			"戦闘前ロビー",//9
			"ユニット",//10
			"ユニット一覧",//11
			"ユニット変更",//12
			"ユニット詳細",//13
			"限界突破",//14
			"スキル一覧",//15
			"スキルアップグレード",//16
            "アーティファクト",//17
            "アーティファクト強化",//18
            "マギア一覧",//19
            "ユニットLvUP",//20
			"衣装一覧",//21
			"ユニット覚醒",//22

			"ショップ",//23
			"スカウト",//24
			"武器ガチャ",//25
			"スカウト結果",//26

			"ジョブクラフト",//27
			"アドベンチャー",	//28
			"戦闘準備",			//29
			"装備",				//30
			"武器強化",			//31
			"武器交換",			//32
			"武器売却",			//33
			"試練の塔",			//34
			GMSingleton<GameManager>.Instance.Config.serverConfig.guild_exchange_name,			//35
			"次元の門",			//36
			"クエストルーム",	   //37
		};

		return arrScene[(int)type];
	}
}
