/*
 * Opens a URL in a web view inset by margins; Reflesh hides it, blanks the page and clears its
 * cache.
 */
using UnityEngine;

public class WebViewManager : MonoBehaviourCustom
{
	//WebView起動
	public void WebSet(string url ,int top ,int bot ,int left ,int right)
	{
		//初期化して
		WebMediator.Install();
		WebMediator.LoadUrl(url);
		// Margins are passed in left, top, right, bottom order.
		WebMediator.SetMargin(left,top,right,bot);
		//表示
		WebMediator.Show();
	}
	//リロード
	public void Reflesh()
	{
		//非表示
		WebMediator.Hide();
		//ホワイトページ
		WebMediator.LoadUrl("about:blank");
		//キャッシュクリア
		WebMediator.SetClearCache();
	}

}
