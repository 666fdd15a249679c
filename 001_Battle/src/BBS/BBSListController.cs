/*
 * Builds and manages the bulletin board post list inside a ScrollRect, either by instantiating one
 * prefab per post or, when a BBSScrollInfiniteController sits on the scroll view, by handing the
 * posts to it. In the prefab mode at most 50 posts are kept on screen as a sliding window,
 * described by the inclusive range ListStartIndex..ListEndIndex over the BBSManager data. The
 * under button either moves that window down through posts already loaded or asks the server for
 * more. After the window moves, FocusPrevListBase scrolls the content so the post the user was
 * looking at stays in place. Init must run before the other methods, because they branch on the
 * mode it detects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UniRx;

namespace BBS
{
    /// <summary>
    /// The bottom and top button objects are shown or hidden here after every list change, based on
    /// the window range and the continue flags.
    /// </summary>
    public class BBSListController : MonoBehaviour
    {
		// Listの表示最大数
		private const int _listMaxViewNum = 50;
		// 追加表示数
        private const int _addDataNum     = 25;

		/// <summary>
		/// Instantiated once per visible post; each instance must carry a BBSListBaseController.
		/// </summary>
		[SerializeField] private GameObject ListBasePrefab;
		[SerializeField] private GameObject NoPostObject;
		[SerializeField] private GameObject ListArea;
        [SerializeField] private ScrollRect ScrollView;

        /// <summary>
        /// Null in the prefab mode; most methods then skip it by checking isScrollInfinite.
        /// </summary>
        private BBSScrollInfiniteController scrollController;

        // Listに写りこんでいるオブジェクトのリスト 
        private List<GameObject> contentList = new List<GameObject>();

		// 一覧ボタン
        [SerializeField] private GameObject       AddViewUnderButtonObject;
        /// <summary>
        /// Shown only when ListStartIndex is not 0 and ListEndIndex is beyond 50.
        /// </summary>
        [SerializeField] private GameObject       AddViewUpperButtonObject;
        [SerializeField] private LimitingDistanceClick AddViewUnderButton;
        [SerializeField] private LimitingDistanceClick AddViewUpperButton;

        // スクロールインフィニティモードかどうか
        public bool isScrollInfinite { get; private set; }

        // Start Index
		public int ListStartIndex   { get; private set; }
        // End Index
		public int ListEndIndex     { get; private set; }
        // 前回のスクロールビューの座標 
        private Vector3 prevScrollRectPos = Vector3.zero;


		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
            // isScrollInfinite is set only here, so every later mode branch depends on this call.
            scrollController  = ScrollView.GetComponent<BBSScrollInfiniteController>();
            isScrollInfinite = scrollController == null ? false : true;
		}

		public void SetButtonEvents()
		{
			// 下追加ボタン

			AddViewUnderButton.OnClick.AsObservable()
				// 指の本数が2本以上、またはエスケープボタンを押されてる場合は、クリックイベントを無効
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ =>
					{
						// 現在の List の終端が投稿の終端であれば、サーバから情報を取得する
						if (ListEndIndex + 1 != BBSManager.Instance.BBSData.Data.Count)
						{
							// List 更新
							UpdateUpDownListData(false);
						}
						else
						{
							// Offsetを進める
							BBSManager.Instance.CurrentOffset = BBSManager.Instance.BBSData.Data.Count;
							// 通信情報の取得
							BBSTransmissionManager.Instance.Transmission(TransmissionType.GetList);
						}
					}
				);

			// 上追加ボタン
			AddViewUpperButton.OnClick.AsObservable()
				// 指の本数が2本以上、またはエスケープボタンを押されてる場合は、クリックイベントを無効
				.Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
				.First()
				.Repeat()
				.Subscribe(_ =>
					{
						// Moves the window up by up to 25 posts; unlike the under button, it never
						// asks the server for data.
						UpdateUpDownListData(true);
					}
				);
		}

		/// <summary>
		/// 掲示板Mainの初期化
		/// </summary>
		public void MakeMainList()
		{
			// Starts the window from the top of the data.
			ListStartIndex = 0;
			ListEndIndex   = 0 ;
            // Clearing first also records the current scroll position in prevScrollRectPos.
            ResetContentList();

            // The prefab mode builds the first page from CurrentOffset. The infinite mode passes
            // every sorted post to the controller at once.
            if (isScrollInfinite == false) {
                // 最初のBBSListを作る
                AddDownListData();
                // 表示数のリセット
                BBSManager.Instance.CurrentLimit = _addDataNum;
            } else {
                // リスト初期化
                List<KeyValuePair<long, BBSBaseData>> pair = BBSManager.Instance.BBSData.GetSortData(BBSManager.Instance.CurrentSortType);
                List<BBSBaseData> posts = new List<BBSBaseData>();
                foreach (var p in pair) {
                    posts.Add (p.Value);
                }
                scrollController.initBanner(posts,ListBasePrefab,true);
            }
			// スクロールバーのリセット
			ScrollView.normalizedPosition = new Vector2(ScrollView.normalizedPosition.x, 1f);

            // スクロールビューの初期化
            RectTransform dContentRect = ScrollView.content.GetComponent<RectTransform>();
            if (isScrollInfinite == true)
            {
                // In the infinite mode the content is also shifted left by one Pitch.
                dContentRect.localPosition = new Vector3(-scrollController.Pitch, dContentRect.localPosition.y, dContentRect.localPosition.z);
            }
		}

		/// <summary>
		/// 下に追加する
		/// </summary>
		public void AddDownListData()
		{
            // Items are read from this list starting at CurrentOffset, so that offset must not
            // exceed its count.
            var pair = BBSManager.Instance.BBSData.GetKeyValuePairData();

			if(pair.Count == 0)
			{
				AddViewUnderButtonObject.SetActive(false);
				AddViewUpperButtonObject.SetActive(false);

                // An empty search word gives the "no posts yet" text; anything else gives the "no
                // search results" text.
                var str = BBSManager.Instance.currentSearchWard == string.Empty ? "まだ投稿がありません。" : "検索結果が見つかりませんでした。";
				NoPostObject.SetActive(true);
				NoPostObject.GetComponent<Text>().text = str;
				return;
			}

			// addCount is the smaller of 25 and the number of posts past CurrentOffset. For
			// example, 60 posts with an offset of 50 give 10. The window start moves forward only
			// when the list is already full.
			NoPostObject.SetActive(false);

			// 追加件数
            int addCount = BBSManager.Instance.BBSData.Data.Count - BBSManager.Instance.CurrentOffset > _addDataNum ? _addDataNum : BBSManager.Instance.BBSData.Data.Count - BBSManager.Instance.CurrentOffset;
			// 投稿開始番地
            ListStartIndex += (contentList.Count >= _listMaxViewNum) ? addCount : 0;

			// The last visible post and its world position are recorded before the list changes.
			// They are used later to restore the scroll position.
			BBSBaseData       lastData      = null;
			Vector3           lastObjectPos = Vector3.zero;

			int prevNum = contentList.Count;

			if (contentList.Count != 0)
			{
            	GameObject lastComponent = contentList[contentList.Count - 1];
            	lastData      = lastComponent.GetComponent<BBSListBaseController>().bbsData;
				lastObjectPos = lastComponent.transform.position;
			}

            // Example: with 50 items shown, CurrentOffset 50 and 75 posts, addCount is 25 and
            // ListStartIndex goes from 0 to 25. Each pass destroys the oldest item, so the count
            // stays at 50 and ListEndIndex becomes 74.
            for (int i = 0; i < addCount; i++){
                // 余計なモノを取り除く
                if (BBSManager.Instance.BBSData.Data.Count > _listMaxViewNum && contentList.Count >= _listMaxViewNum) {
                    Destroy(contentList[0]);
                    contentList.RemoveAt (0);
                }

                // プレファブ作成
                GameObject dListBase = (GameObject)Instantiate(ListBasePrefab);
                // SetParent keeps the world position, so the local position and scale are reset
                // afterwards for the layout.
                dListBase.transform.SetParent(ListArea.transform);
                RectTransform dListBaseTransform = dListBase.GetComponent<RectTransform>();
                dListBaseTransform.localPosition = Vector3.zero;
                dListBaseTransform.localScale = Vector3.one;

                // データ設定
                dListBase.GetComponent<BBSListBaseController>().SetData(pair[BBSManager.Instance.CurrentOffset + i].Value);

                contentList.Add(dListBase);
            }

			ListEndIndex = ListStartIndex + (contentList.Count - 1);
            // The under button depends on the server's continue flag here, not on the local
            // window.
            AddViewUnderButtonObject.SetActive(BBSManager.Instance.BBSData.continue_flag > 0);

			AddViewUpperButtonObject.SetActive(ListStartIndex != 0 && ListEndIndex > _listMaxViewNum);

			// The scroll is corrected only when a full list was trimmed. When fewer than 50 items
			// were shown, items are only appended and the view does not jump.
			if (contentList.Count >= _listMaxViewNum)
			{
				if (lastData != null)
				{
					if (prevNum >= _listMaxViewNum)
					{
						StartCoroutine(FocusPrevListBase(lastData, lastObjectPos));
					}
				}
			}
		}

		/// <summary>
		/// 更新前に見ていた投稿の位置にスクロールを合わせる
		/// </summary>
		System.Collections.IEnumerator FocusPrevListBase(BBSBaseData lastData, Vector3 lastObjPos)
		{
			// The list is hidden while the layout settles for one frame, so the jump is not seen.
			SetContentViewEnable(false);
			yield return 0;

			// 最後に見ていた対象データのオブジェクトを探して、座標を取る
			var pos = Vector3.zero;
			foreach (var item in contentList)
			{
				if(item.GetComponent<BBSListBaseController>().bbsData.id == lastData.id)
				{
					pos = item.transform.position;
					break;
				}
			}

			// The content moves by the vertical distance the anchor post moved, which returns that
			// post to where it was on screen.
			var length = lastObjPos.y - pos.y;
			RectTransform dContentRect = ScrollView.content.GetComponent<RectTransform>();
			dContentRect.position = dContentRect.position + new Vector3(0f, length, 0f);

			// The second frame wait lets the moved content update before the list is shown again.
			yield return 0;
			SetContentViewEnable(true);
		}

		/// <summary>
		/// コンテンツ領域以外のビューを見えないようにする
		/// </summary>
		private void SetContentViewEnable(bool flag)
		{
			// バーコントローラのスプライトを見えなくする
			ScrollView.verticalScrollbar.targetGraphic.enabled = flag;

			// アクティブになっている時だけ処理を行う
			if (AddViewUnderButton.transform.parent.gameObject.GetActive())
			{
				// ボタンの画像とテキストを非表示
				AddViewUnderButton.GetComponent<Image>().enabled = flag;
				// The under button's visibility is checked on its parent, while the upper button
				// is checked on its own object.
				AddViewUnderButton.GetComponentInChildren<Text>().enabled = flag;
			}

			if (AddViewUpperButton.gameObject.GetActive())
			{
				AddViewUpperButton.GetComponent<Image>().enabled = flag;
				AddViewUpperButton.GetComponentInChildren<Text>().enabled = flag;
			}

			// Only the Image, RawImage and Text components are switched. The items stay active, so
			// FocusPrevListBase can still read their positions.
			foreach(var item in contentList)
			{
				Image[] childrenImage = item.GetComponentsInChildren<Image>();
				foreach (Image image in childrenImage)
				{
					image.enabled = flag;
				}
				RawImage[] childrenRawImage = item.GetComponentsInChildren<RawImage>();
				foreach (RawImage rawImage in childrenRawImage)
				{
					rawImage.enabled = flag;
				}
				Text[] childrenText = item.GetComponentsInChildren<Text>();
				foreach (Text text in childrenText)
				{
					text.enabled = flag;
				}
			}

		}

		/// <summary>
		/// 上下にリストを追加する
		/// </summary>
		public void UpdateUpDownListData(bool isUpper)
		{
			if(isUpper)
			{
				// Example moving up: a start of 30 becomes 5, giving the range 5..54. A start
				// below 25 is set to 0.
				ListStartIndex = ListStartIndex < _addDataNum ? 0 : ListStartIndex - _addDataNum;
				ListEndIndex   = ListStartIndex + (_listMaxViewNum -1);
			}
			else
			{
				// （ListIndex + _addDataNum は List 内から取得するときに、足りなくなってはダメ）
				ListStartIndex = (ListEndIndex + _addDataNum)  > BBSManager.Instance.BBSData.Data.Count - 1 ? BBSManager.Instance.BBSData.Data.Count - _listMaxViewNum : ListStartIndex + _addDataNum;

				// Example moving down with 120 posts: an end of 74 gives the range 50..99. The
				// next step would reach 124, which is past 119, so the range becomes 70..119, the
				// last 50 posts.
				ListEndIndex   = ListStartIndex + (_listMaxViewNum -1);
			}

			// Update Content Data
            var pair = BBSManager.Instance.BBSData.GetKeyValuePairData();
			BBSBaseData lastData = null;
			Vector3 dLastObjPos = Vector3.zero;

			// 移動前の持ってるコンテンツのポジションを取る
			if (contentList.Count != 0)
			{
				// The anchor is the first item when moving up and the last item when moving down.
				// This is the edge post the user was reading.
				var dLastObj = isUpper ? contentList[0] : contentList[contentList.Count - 1];
				lastData = dLastObj.GetComponent<BBSListBaseController>().bbsData;
				dLastObjPos = dLastObj.transform.position;
			}

			// The existing objects are reused and get new data, so nothing is created or
			// destroyed. pair must hold at least start plus contentList.Count entries.
			for (int i = 0; i < contentList.Count; i++)
			{
				contentList[i].GetComponent<BBSListBaseController>().SetData(pair[i + ListStartIndex].Value);
			}

			// Here the under button only reflects whether loaded posts remain below the window.
			AddViewUnderButtonObject.SetActive(BBSManager.Instance.BBSData.Data.Count > ListEndIndex + 1);
			AddViewUpperButtonObject.SetActive(ListStartIndex != 0 && ListEndIndex > _listMaxViewNum);

			StartCoroutine(FocusPrevListBase(lastData, dLastObjPos));
		}

		/// <summary>
		/// 返信から戻る場合のリスト作成
		/// </summary>
		public void ReturnReplyList()
		{
			// リストのステータスを保存しているものから引き出す
			ListStartIndex = BBSManager.Instance.BBSData.Data.Count > _listMaxViewNum ? BBSManager.Instance.CurrentOffset : 0;
			// The start comes from the saved CurrentOffset only when there are more than 50 posts.
			ListEndIndex = ListStartIndex;

			// データを引っ張りだす

            var pair = BBSManager.Instance.BBSData.GetKeyValuePairData();
            // As many posts are rebuilt as CurrentLimit allows, capped at the number of posts. The
            // items are added to contentList without clearing it.
            int listCount = BBSManager.Instance.BBSData.Data.Count < BBSManager.Instance.CurrentLimit ? BBSManager.Instance.BBSData.Data.Count : BBSManager.Instance.CurrentLimit;
            for (int i = 0; i < listCount; i++)
            {
                GameObject dListBase = (GameObject)Instantiate(ListBasePrefab);
                dListBase.transform.SetParent(ListArea.transform);
                RectTransform dListBaseTransform = dListBase.GetComponent<RectTransform>();
                dListBaseTransform.localPosition = Vector3.zero;
                dListBaseTransform.localScale = Vector3.one;

                // データ設定
                dListBase.GetComponent<BBSListBaseController>().SetData(pair[i + ListStartIndex].Value);

                contentList.Add(dListBase);

            }

			ListEndIndex = ListStartIndex + (contentList.Count - 1);
			// The continue flag saved when leaving the list is used instead of the current data's
			// flag.
			AddViewUnderButtonObject.SetActive(BBSManager.Instance.ReturnListContinueFlag > 0);
			AddViewUpperButtonObject.SetActive(ListStartIndex != 0 && ListEndIndex > _listMaxViewNum);

			// 表示数のリセット
            BBSManager.Instance.CurrentLimit = _addDataNum;

			// スクロールビューの初期化
			RectTransform dContentRect = ScrollView.content.GetComponent<RectTransform>();
			// The scroll position restored here is the one ResetContentList saved before the list
			// was cleared.
			dContentRect.localPosition = prevScrollRectPos;

		}

        /// <summary>
        /// In the prefab mode every search result is instantiated, with no 50 item window, and the
        /// window indexes are not updated.
        /// </summary>
        public void CreateSearchList(string searchWord) {
            var pair = BBSManager.Instance.BBSData.Search(searchWord);


			ResetContentList();

            if (isScrollInfinite == false) {
	            for (int i = 0; i < pair.Count; i++)
	            {
	                // プレファブ作成
	                GameObject dListBase = (GameObject)Instantiate(ListBasePrefab);
	                dListBase.transform.SetParent(ListArea.transform);
	                RectTransform dListBaseTransform = dListBase.GetComponent<RectTransform>();
	                dListBaseTransform.localPosition = Vector3.zero;
	                dListBaseTransform.localScale = Vector3.one;

	                dListBase.GetComponent<BBSListBaseController>().SetData(pair[i].Value);

	                // Content を追加していく
	                contentList.Add(dListBase);
	            }
            } else {
                List<BBSBaseData> posts = new List<BBSBaseData>();
                foreach (var p in pair) {
                    posts.Add (p.Value);
                }
                scrollController.initBanner(posts,ListBasePrefab,true);
            }

			ScrollView.normalizedPosition = new Vector2(ScrollView.normalizedPosition.x, 1f);
            // スクロールビューの初期化
            RectTransform dContentRect = ScrollView.content.GetComponent<RectTransform>();
            if (isScrollInfinite == true)
            {
                dContentRect.localPosition = new Vector3(-scrollController.Pitch, dContentRect.localPosition.y, dContentRect.localPosition.z);
            }
		}

		/// <summary>
		/// The content position is saved before the items are removed, so ReturnReplyList can
		/// restore it.
		/// </summary>
		public void ResetContentList()
		{
			// スクロールビューの初期化
			prevScrollRectPos = ScrollView.content.GetComponent<RectTransform>().localPosition;
            // 既存のリスト削除
            if (isScrollInfinite == false) {
				foreach (GameObject content in contentList)
				{
					Destroy(content);
				}
				contentList.Clear();
            } else {
                scrollController.DestroyBanner();
            }
		}

		/// <summary>
		/// The live list itself is returned, so any change a caller makes also changes this
		/// controller's list.
		/// </summary>
		public List<GameObject> GetList()
		{
		    return contentList;
		}

		public ScrollRect GetScrollRect()
		{
			return ScrollView;
		}

		/// <summary>
		/// Returns 1 when the bottom button object is active and 0 when it is not.
		/// </summary>
		public int GetActiveUnderButton()
		{
			return AddViewUnderButtonObject.GetActive() ? 1 : 0;
		}

	}
}
