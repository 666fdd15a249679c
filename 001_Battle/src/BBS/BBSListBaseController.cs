/*
 * Shows one BBS post as a list row: title, category icon, rank, content id, a shortened preview of
 * the content, favourite, reply and movie counts, and the poster's icon. SetData fills the texts
 * at once and starts an asset-bundle load for the icon, which hides the RawImage until loading
 * ends. Start wires the profile and reply buttons, whose handlers read bbsData at click time. The
 * icon path runs LoadWithAlpha → LoadWithAlphaCoroutine → LoadCoroutine → SetTex, then
 * SetEndTexColor.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UniRx;

namespace BBS
{
	public class BBSListBaseController : MonoBehaviour
	{
		#region 定数
		//内容表示制限数
		private const int _maxContentViewStrNum = 40;
		//最大数
		private const int _maxCount = 9999;
		private const string _maxCountStr = "9999+";
		#endregion

		#region 変数
		//親プレイヤー詳細リンクボタン
		[SerializeField]
		private LimitingDistanceClick UserProfielButton;
		//返信見るボタン
		[SerializeField]
		private LimitingDistanceClick ViewReplyButton;
		//ユニットアイコンローダー
		[SerializeField]
		private UIAssetLoadController UnitIconLoader;
		//イベントタイプ画像
		[SerializeField]
		private Image CategoryImage;
		//タイトル
		[SerializeField]
		private Text TitleText;
		//内容編集可能場
		[SerializeField]
		private Text DetailText;
		//お気に入り
		[SerializeField]
		private Text FavoriteText;
		//MR
		[SerializeField]
		private Text MRText;
		//返信数
		[SerializeField]
		private Text ReplyText;
		//動画URL数
		[SerializeField]
		private Text MovieUrlNumText;
		//クエスト情報リンクUIText
		[SerializeField]
		private Text ID;
		//カテゴリアイコンコントローラー
		[SerializeField]
		private BBSCategoryIconController CategoryIconController;

		/// <summary>
		/// Receives _MainTex or _AlphaTex in SetTex2D; that branch is skipped while this is null.
		/// </summary>
		private Material mat;
		#endregion

		#region プロパティ
		//BBS親観念
		public BBSBaseData bbsData { get; private set; }
		#endregion

		#region MonoBehaviour
		//初期設定
		private void Start()
		{
			// Each accepted click opens the profile of whichever post bbsData holds at that
			// moment; multi-touch and Escape-held clicks are filtered out.
			this.UserProfielButton.OnClick
				.AsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => GameChatManager.Instance.ctrlUserDetail.GetUserDetail(bbsData.user_id, PROFIEL_TYPE.NORMAL, string.Empty));

			this.ViewReplyButton.OnClick
				.AsObservable()
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ => ViewReplyList());

			// When ActiveOpenrec is false, the whole movie-count group is hidden, not just its
			// text.
			if (!BBSManager.Instance.ActiveOpenrec)
			{
				this.MovieUrlNumText.transform.parent.gameObject.SetActive(false);
			}
		}
		#endregion

		/// <summary>
		/// データをセット
		/// </summary>
		public void SetData(BBSBaseData data)
		{
			// The coroutine has no yield return, only yield break, so StartCoroutine runs it to
			// the end before this call returns.
			StartCoroutine(SetDataCoroutine(data));
		}

		private IEnumerator SetDataCoroutine(BBSBaseData data)
		{
			this.bbsData = data;
			this.TitleText.text = data.title;
			this.CategoryImage.sprite = this.CategoryIconController.SetCategoryIcon(data.content_category);
			this.MRText.text = data.user_multi_rank.ToString();
			this.ID.text = data.content_id.ToString();
			this.DetailText.text = LimitStrNum(data.content);
			// Example: favorite_count 12000 shows "9999+", while 9999 still shows "9999".
			this.FavoriteText.text = data.favorite_count <= _maxCount ? data.favorite_count.ToString() : _maxCountStr;
			LoadImage();
			// A first value; it is overwritten below when a reply list is present.
			this.ReplyText.text = data.reply_count <= _maxCount ? data.reply_count.ToString() : _maxCountStr;

			// The post's own movie URL counts as one; each reply with a non-empty movie_url adds
			// one more.
			int movieUrlCount = data.movie_url == string.Empty ? 0 : 1;
			if (data.reply == null)
			{
				this.MovieUrlNumText.text = movieUrlCount <= _maxCount ? movieUrlCount.ToString() : _maxCountStr;
				yield break;
			}

			int count = 0;
			for (int i = 0; i < data.reply.Count; i++)
			{
				// A reply with a non-null deleted_time is counted as deleted and subtracted from
				// reply_count.
				if (data.reply[i]["deleted_time"] != null)
				{
					count++;
				}

				if (data.reply[i]["movie_url"].ToString() != string.Empty)
				{
					movieUrlCount++;
				}
			}

			// Example: reply_count 5 with two deleted replies shows 3.
			this.ReplyText.text = (data.reply_count - count) <= _maxCount ? (data.reply_count - count).ToString() : _maxCountStr;
			this.MovieUrlNumText.text = movieUrlCount <= _maxCount ? movieUrlCount.ToString() : _maxCountStr;
		}

		//アイコン生成
		private void LoadImage()
		{
			this.UnitIconLoader.GetComponent<RawImage>().material = null;
			// Zero-pads the icon id to four digits, e.g. 7 → "pe0007_tex".
			string idStr = string.Format("{0:D4}", this.bbsData.user_icon_id);
			this.UnitIconLoader.DestroyAssetLoadParentObj();
			string loadRes = "/Image/icon/User2/pe" + idStr + "_tex";
			LoadWithAlpha(loadRes, null);
		}

		//返信見るボタン
		private void ViewReplyList()
		{
			BBSManager.Instance.MakeReply(this.bbsData);
		}

		//内容表示制限文字数
		private string LimitStrNum(string baseStr)
		{
			// Newlines become spaces so the preview stays on one line.
			string retStr = baseStr.Replace("\n", " ");

			//リンク部分パターンマッチ判定
			string pattern = "@@bbs@.*?@@";
			Regex myreg = new Regex(pattern, RegexOptions.Multiline);
			MatchCollection matches = myreg.Matches(retStr);

			//リンク部分置き換え
			foreach (Match m in matches)
			{
				if (m.Success)
				{
					// Each link token becomes a fixed label; the leading '♥' marks where the label
					// starts so it can be found again after truncation.
					retStr = retStr.Replace(m.Value, "♥【BBSリンク】");
				}
			}

			int totalByte = BBSDataController.GetByteSize(retStr);
			if (totalByte > _maxContentViewStrNum)
			{
				//バイト丸め
				string subStr = retStr.Substring(0, BBSDataController.GetSubstringNum(retStr, _maxContentViewStrNum));

				//文字数算出
				int charByteCount = BBSDataController.GetCharByteCount(subStr, false);
				// Shrinks the byte limit by one plus a tenth of the count GetCharByteCount returns
				// for the cut text; e.g. a count of 20 gives 40 − 2 − 1 = 37 before "..." is
				// appended.
				retStr = retStr.Substring(0, BBSDataController.GetSubstringNum(retStr, _maxContentViewStrNum - charByteCount / 10 - 1));

				retStr += ("...");
			}
			else
			{
				// For texts of 36 to 40 bytes whose count from GetCharByteCount(…, true) is at
				// most 3, the text is cut to 34 plus that count and "..." is appended.
				if (BBSDataController.GetCharByteCount(retStr, true) <= 3 && totalByte > 35)
				{
					retStr = retStr.Substring(0, BBSDataController.GetSubstringNum(retStr, 34 + BBSDataController.GetCharByteCount(retStr, true)));

					retStr += ("...");
				}
			}

			//リンク部分の♥を削除する
			pattern = @"\u2665.*?(】|\.)";
			Regex myreg2 = new Regex(pattern, RegexOptions.Multiline);
			Match m2 = myreg2.Match(retStr);
			if (m2.Success)
			{
				// Dots are removed from the matched text, so only the '♥' is taken out and "..."
				// stays; only the first marker found is stripped.
				string tagetStr = m2.Value.Replace(".", string.Empty);
				retStr = retStr.Replace(tagetStr, tagetStr.Replace("♥", string.Empty));
			}

			return retStr;
		}

		/// <summary>
		/// テクスチャロード
		/// </summary>
		public void LoadWithAlpha(string FilePath, string alphaPath)
		{
			// Hides the image and shows a loading object until every requested texture has
			// finished.
			this.InitTex();
			this.UnitIconLoader.MakeAssetLoadingObj(this.UnitIconLoader.LoadUIsize, this.UnitIconLoader.transform);
			if (alphaPath != null)
			{
				StartCoroutine(LoadWithAlphaCoroutine(FilePath, alphaPath));
			}
			else
			{
				StartCoroutine(LoadWithAlphaCoroutine(FilePath));
			}

		}

		/// <summary>
		/// ロード待機
		/// </summary>
		private IEnumerator LoadWithAlphaCoroutine(string FilePath, string alphaPath)
		{
			bool isColorEnd = false;
			bool isAlphaEnd = false;

			// Both loads run at once; each callback only flips its own flag.
			StartCoroutine(LoadCoroutine(FilePath, false, (result) =>
			{
				isColorEnd = true;
			}));

			StartCoroutine(LoadCoroutine(alphaPath, true, (result) =>
			{
				isAlphaEnd = true;
			}));

			// Polls once per frame until both callbacks have fired, whether or not they succeeded.
			while (!isColorEnd || !isAlphaEnd) { yield return 0; }

			this.UnitIconLoader.DestroyAssetLoadParentObj();
			this.SetEndTexColor();
		}

		/// <summary>
		/// ロード待機
		/// </summary>
		private IEnumerator LoadWithAlphaCoroutine(string FilePath)
		{
			bool isColorEnd = false;

			StartCoroutine(LoadCoroutine(FilePath, false, (result) =>
			{
				isColorEnd = true;
			}));

			while (!isColorEnd) { yield return 0; }

			this.UnitIconLoader.DestroyAssetLoadParentObj();
			this.SetEndTexColor();
		}

		/// <summary>
		/// ロード待機
		/// </summary>
		private IEnumerator LoadCoroutine(string filePath, bool isAlpha, Action<bool> endAction)
		{
			using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath))
			{
				// Polls the request once per frame until it reports done.
				while (!nr.IsDone) { yield return 0; }
				if (nr.Error == null)
				{
					this.SetTex(nr.AssetBundle, isAlpha);
				}
				else if (nr.isTimeout)
				{
					// On timeout, the same load is retried with no callback and awaited, so this
					// call's callback fires only after the retry ends.
					yield return StartCoroutine(LoadCoroutine(filePath, isAlpha, null));
				}
				// The callback also fires on failure, so the waiting loop above always ends; the
				// image is then shown without a new texture.
				if (endAction != null)
				{
					endAction(nr.Error == null);
				}
			}
		}

		//画像初期化
		private void InitTex()
		{
			var im = this.UnitIconLoader.GetComponent<RawImage>();
			if (im != null)
			{
				im.texture = null;
				im.enabled = false;
			}
		}

		//画像書き込み終了
		private void SetEndTexColor()
		{
			var im = this.UnitIconLoader.GetComponent<RawImage>();
			if (im != null)
			{
				im.enabled = true;
			}
		}

		//テクスチャセット
		private void SetTex(UnityEngine.Object asset, bool isAlpha)
		{
			var im = this.UnitIconLoader.GetComponent<RawImage>();
			SetTex2D(asset, im, isAlpha);
		}

		//テクスチャセット
		private void SetTex2D(UnityEngine.Object asset, RawImage img, bool isAlpha)
		{
			if (!isAlpha)
			{
				// Only the colour texture goes on the RawImage itself; an alpha texture is used
				// only through the material.
				img.texture = asset as Texture2D;
			}

			// Material textures are set only when both the image's material and mat are present.
			if (img.material != null && this.mat != null)
			{
				if (!isAlpha)
				{
					this.mat.SetTexture("_MainTex", asset as Texture2D);
				}
				else
				{
					this.mat.SetTexture("_AlphaTex", asset as Texture2D);
				}
				img.material = this.mat;
			}
		}

	}
}
