using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// インセンティブシステム用。基本的に表示されるのはUIをいじって
/// </summary>
public class Incentives
{
	/// <summary>
	/// インセンティブID
	/// </summary>
	public int id;

	/// <summary>
	/// インセンティブ名
	/// </summary>
	public string incentiveName;

	/// <summary>
	/// 識別キー
	/// </summary>
	public string identifier;
	/// <summary>
	/// 配布開始日
	/// </summary>
	public DateTime startDate;
	/// <summary>
	/// 配布終了日
	/// </summary>
	public DateTime endDate;

	/// <summary>
	/// プレゼントボックスに設定されるデフォルト表示文
	/// </summary>
	public string presentMessage;

	/// <summary>
	/// 配布回数制限
	/// （0 以下を指定した場合は無制限になります）
	/// </summary>
	public int limitCount;

	/// <summary>
	/// 繰り返し間隔（週）
	/// （配布間隔制限でのみ使用）
	/// </summary>
	public int limitWeek;

	/// <summary>
	/// 繰り返し間隔（日）
	/// （配布間隔制限でのみ使用）
	/// </summary>
	public int limitDay;

	/// <summary>
	/// 配布触れ時間
	/// （配布間隔制限でのみ使用）
	/// </summary>
	public DateTime limitTime;

	/// <summary>
	/// 0:配布回数制限のみ
	/// 1:配布回数・配布間隔制限
	/// </summary>
	public int limitType;

	/// <summary>
	/// 交換開始可能アイテム付与数
	/// </summary>
	public int distributeLimit;

	/// <summary>
	/// アイテムの説明文章
	/// </summary>
	public string description;

	/// <summary>
	/// 残りどのくらいの量がもらえるか
	/// </summary>
	public int remaindCount;


	/// <summary>
	/// リソース出力情報
	/// </summary>
	public List<IncentiveAsset> assets = new List<IncentiveAsset> ();

}
