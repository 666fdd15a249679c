/// <summary>
/// バナー情報
/// </summary>
public class BannerDataModel
{
/// <summary>
/// Banner row; start and end are ints.
/// </summary>
public int			id;			// ID
public int			platform;	// プラットフォーム設定
/// <summary>
/// priority sets display order.
/// </summary>
public int			priority;	// 表示優先度
public int			category;	// カテゴリー
public int			event_id;	// イベントへのリンク指定
public string		banner;		// バナー画像名
public string		url;		// URL
public int			start;		// 開始時間
public int			end;		// 終了時間
}
