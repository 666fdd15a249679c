/*
 * Two lobby helpers. A coroutine passes a URL to the UIAssetLoadController on the given RawImage
 * and yields once. ConvertID turns an id into a four-digit, zero-padded string.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary> アセットバンドル管理コントローラー </summary>
public class LobbyAssetBundleController : Singleton<LobbyAssetBundleController>
{

	/// <summary> 
	/// Cutin画像を読み込む
	/// </summary>
	public IEnumerator GetSpriteAssetBundle(string url, RawImage image)
	{
		UIAssetLoadController loader = image.GetComponent<UIAssetLoadController>();
        
		loader.Load(url,false, true);
		yield return 0;
	}

	/// <summary>
	/// 個別idから４桁に変換する
	/// </summary>
	/// <param name="id"> データID </param>
	/// <returns>４桁のデータID</returns>
	public string ConvertID(int id)
	{
		// Pads on the left to four digits: 7 gives "0007" and 42 gives "0042". Ids of 1000 or
		// more, such as 12345, pass through unchanged. Negative ids fall back to "0001".
		string s = "0001";
		// idに-1が入る場合あり
		if (id < 0)
		{
			return s;
		}

		if (id < 10)
		{
			s = "000" + id.ToString();
		}
		else if (id < 100)
		{
			s = "00" + id.ToString();
		}
		else if (id < 1000)
		{
			s = "0" + id.ToString();
		}
		else
		{
			s = id.ToString();
		}
		return s;
	}
}
