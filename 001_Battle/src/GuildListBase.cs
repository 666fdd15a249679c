/*
 * Binds one guild list row to a GuildChat.GuildData. The reactive name is shortened and written to
 * a Text, and the reactive icon id is turned into a resource path and loaded into a RawImage.
 * Subscriptions live in one CompositeDisposable, cleared on each rebind and disposed on destroy.
 * Every frame the row also refreshes its unread-count balloon.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// ギルドリストばーのデータクラス
/// </summary>
public class GuildListBase : MonoBehaviour {
	public Text		GuildNameText;		// 名前を入れておくテキスト.
	public LimitingDistanceClick	GuildDetailButton;
	public LimitingDistanceClick	ChatButton;				// クリックしたらこのギルトのチャットへ行く。

	// ギルドアイコン
	public BaseRankingView.CommonAssetLoader IconLoader;

	public RawImage IconImage;

	public GameObject BalloonObj;
	public Text		BalloonCountText;

	private GuildChat.GuildData model;

	private CompositeDisposable compositeDispose = new CompositeDisposable();

	public void SubScribe(GuildChat.GuildData data)
	{
		// Clearing drops the previous row's subscriptions so that rebinding a reused row does not
		// keep updating it from old data.
		if(compositeDispose.Count > 0)
		{
			compositeDispose.Clear();
		}

		data.guildName
			.Select((x) => convertGuildName(x))
			.SubscribeToText(GuildNameText)
			.AddTo(compositeDispose);

		IDisposable iconDisposable = data.iconId
			.Select((x) => string.Format("/Image/icon/GuildIcon/ig{0:D4}_tex", x))
			.SelectMany((x) => IconLoader.LoadImage(x, IconImage))
			.Subscribe();
		compositeDispose.Add(iconDisposable);
	}

	private string convertGuildName(string guildName)
	{
		string name = guildName;
		int emNum = ChatString.GetEmNum(name);
		int byteLength = emNum + 15;
		name = ChatString.SafeSubstringInByte(name, byteLength);

		// Example: emNum 9 gives 17 - 9 = 8, raised to 10, so a longer name becomes its first 9
		// characters plus "…".
		int maxLength = ChatString.IsLastIsEm(name) ? 18 - emNum : 17 - emNum;
		maxLength = Mathf.Max(10, maxLength);
		if(maxLength < name.Length)
		{
			name = name.Substring(0, maxLength - 1) + "…";
		}
		return name;
	}

	void OnDestroy()
	{
		if(compositeDispose.Count > 0)
		{
			compositeDispose.Dispose();
		}
	}

	/// <summary>
	/// 定期的に呼んでバルーンの表示を更新.
	/// </summary>
	public void CheckBalloon()
	{
		// A disabled chat button hides the balloon whatever the unread count is; counts above 99
		// show as "99+".
		if(!ChatButton.enabled)
		{
			BalloonObj.SetActive(false);
			return;
		}
		
		int num = ChatDataBase.Instance.GetGuildBalloonNum();
		if(num == 0)
		{
			BalloonObj.SetActive(false);
			return;
		}
		
		BalloonObj.SetActive(true);
		
		BalloonCountText.text = (num > 99) ? "99+":num.ToString();
	}

	void Update()
	{
		CheckBalloon();
	}
}
