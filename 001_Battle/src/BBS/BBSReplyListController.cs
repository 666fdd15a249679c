/*
 * Shows the replies to one board post under a header for that post. In list mode the replies are
 * prefab panels kept in replyContentList; when the scroll view carries a
 * BBSScrollInfiniteController, that controller shows them instead. Init must run first: it picks
 * the mode, shows the target post and calls MakeReply, which drops deleted replies and builds the
 * panels. In list mode the panels show a window of replyDataList from startDataIndex to
 * endDataIndex. The two paging buttons and FocusReplyListBase widen, slide or recentre that
 * window. UpdateFavorite and UpdateReply read the post again from BBSManager by currentReplyId,
 * then either refresh panels in place or rebuild everything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using System.Linq;

namespace BBS
{
	public class BBSReplyListController : MonoBehaviour {

        /// <summary>
        /// Upper limit on panels in list mode. Once it is reached, loading newer replies slides the
        /// window forward instead of adding panels.
        /// </summary>
        private const int _listMaxViewNum = 50;
        /// <summary>
        /// How many replies each paging press adds, and the minimum window size FocusReplyListBase
        /// tries to show.
        /// </summary>
        private const int _addDataNum = 5;

        [SerializeField]
        private GameObject ReplyListBasePrefab = null;
        [SerializeField]
        private GameObject ReplyPopupPrefab = null;
        [SerializeField]
        private GameObject ListArea = null;
        [SerializeField]
        private LimitingDistanceClick ReplyButton = null;
        [SerializeField]
        private LimitingDistanceClick AllViewButton = null;
        [SerializeField]
        private LimitingDistanceClick AddNewReplyButton = null;
        [SerializeField]
        private ScrollRect ScrollView = null;
        [SerializeField]
        private BBSReplyTargetController targetController = null;

        /// <summary>
        /// Id of the post whose replies are shown. UpdateFavorite and UpdateReply use it to fetch
        /// fresh data from BBSManager.
        /// </summary>
        private long currentReplyId = 0;    // 現在のID
        /// <summary>
        /// True when the scroll view has a BBSScrollInfiniteController. In that mode
        /// scrollController owns the banners and MakeReply leaves replyContentList empty.
        /// </summary>
        private bool isScrollInfinite = false;
        private BBSScrollInfiniteController scrollController = null;

        /// <summary>
        /// Inclusive range of replyDataList currently shown. Panel i shows entry startDataIndex +
        /// i, so each rebuild sets endDataIndex to startDataIndex + panel count - 1.
        /// </summary>
        private int startDataIndex = 0;
        private int endDataIndex = 0;

        /// <summary>
        /// List-mode panels in display order. Each rebuild sizes it to match the
        /// startDataIndex..endDataIndex window.
        /// </summary>
        private List<GameObject> replyContentList = new List<GameObject>();
        /// <summary>
        /// Non-deleted replies of the current post. Each keeps its 1-based position among all
        /// replies as reply_index, so the numbers skip where replies were deleted.
        /// </summary>
        private List<BBSBaseData> replyDataList = new List<BBSBaseData>();
        public BBSBaseData targetData { get; private set; }

		void Start () {
            // Each button stream ignores clicks during multi-touch or while Escape is held. First
            // followed by Repeat resubscribes after every accepted click, so the handler keeps
            // firing.
            ObservableExtensions.Subscribe(
                ReplyButton.OnClick.AsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat(),
                _ =>
                {
                    // Opens the reply form for targetData, then hides any open balloon buttons.
                    CreateReplyPopup();
                    ResetBalloonButton();
                });

            ObservableExtensions.Subscribe(
                AllViewButton.OnClick.AsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat(),
                _ => { 
                    ResetBalloonButton();
                    // The older-replies button adds earlier replies above the current window.
                    AddViewReplyList(true);
                });

            ObservableExtensions.Subscribe(
                AddNewReplyButton.OnClick.AsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat(),
                _ => { 
                    ResetBalloonButton();
                    // The newer-replies button adds later replies below the current window.
                    AddViewReplyList(false);
                });
        }
        
        void Update () {
		
		}

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="data"></param>
        public void Init(BBSBaseData data)
        {
            // Both paging buttons start hidden; MakeReply or the paging code shows them when
            // replies lie outside the window.
            AllViewButton.transform.parent.gameObject.SetActive(false);
            AddNewReplyButton.gameObject.SetActive(false);
            scrollController = ScrollView.GetComponent<BBSScrollInfiniteController>();
            // The mode is detected again on every Init, so a rebuild through UpdateReply picks it
            // up fresh.
            isScrollInfinite = scrollController == null ? false : true;
            targetData = data;
            targetController.SetData(data, true);
            MakeReply(data);
        }

        /// <summary>
        /// リプライ生成
        /// </summary>
        /// <param name="data"></param>
        public void MakeReply(BBSBaseData data)
        {
            // Remembered so later refreshes can look up the same post in BBSManager.
            currentReplyId = data.id;

            // リプライデータリスト整理
            replyDataList.Clear();
            if (data.reply.Count > 0)
            {
                for (int i = 0; i < data.reply.Count; i++)
                {
                    // Each reply is copied and numbered before deleted ones are filtered out.
                    // Example: with replies 1, 2 and 3 where 2 is deleted, the list holds
                    // reply_index 1 and 3.
                    BBSBaseData newData = new BBSBaseData();
                    newData.Set(data.reply[i]);
                    newData.SetReplyIndex(i + 1);
                    if (!newData.IsDeletedData())
                    {
                        replyDataList.Add(newData);
                    }
                }
            }

            // Destroys the old panels (clearing replyContentList) or the old banners before new
            // ones are built.
            ResetList();

            if (!isScrollInfinite)
            {
                // リプライパネルの生成 ( 最大で５個まで )
                int viewAmount = 0;
                // Only the newest five are shown at first. Example: 8 replies give startDataIndex
                // 3, five panels, endDataIndex 7, and the older-replies button shown.
                if (replyDataList.Count > 5)
                {
                    startDataIndex = replyDataList.Count - 5;
                    viewAmount = 5;
                    AllViewButton.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    startDataIndex = 0;
                    viewAmount = replyDataList.Count;
                    AllViewButton.transform.parent.gameObject.SetActive(false);
                }

                for (int i = 0; i < viewAmount; i++)
                {
                    // Panels are created empty in this pass and receive their data in the next
                    // one.
                    GameObject newObj = Instantiate(ReplyListBasePrefab);
                    newObj.transform.SetParent(ListArea.transform);
                    RectTransform rect = newObj.GetComponent<RectTransform>();
                    rect.localPosition = Vector3.zero;
                    rect.localScale = Vector3.one;

                    replyContentList.Add(newObj);
                }

                // Marks the end of the window: startDataIndex plus panel count minus one.
                endDataIndex = startDataIndex + (replyContentList.Count - 1);

                // ListAreaに詰め込んだものにデータをセットする
                for (int i = 0; i < replyContentList.Count; i++)
                {
                    replyContentList[i].GetComponent<BBSReplyListBaseController>().SetData(replyDataList[startDataIndex + i], true, true);
                }
            }
            else
            {
                // 無限リストのBanner設定
                scrollController.initBanner(replyDataList, ReplyListBasePrefab, true);
            }

            // A normalized y of 1 puts the scroll view at its top.
            ScrollView.normalizedPosition = new Vector2(ScrollView.normalizedPosition.x, 1);
        }

        /// <summary>
        /// ReplyIndexからPanelを色付けする.
        /// </summary>
        /// <param name="replyIndex"></param>
        public void FocusReplyListBase(int replyIndex)
        {
            int dataIndex = -1;
            int loopIndex = 0;
            // The loop does not break, so if several replies matched, the last match would be
            // kept.
            foreach (var value in replyDataList)
            {
                if (value.reply_index == replyIndex)
                {
                    dataIndex = loopIndex;
                }
                ++loopIndex;
            }

            // The requested reply is not in the list, for example because it was deleted. The
            // reply view is reset, the main board shown again, the last back-button event dropped
            // and a not-found popup opened.
            if (dataIndex == -1)
            {
                Singleton<BBSManager>.Instance.ResetReplyList();
                Singleton<BBSManager>.Instance.MainRoot.SetActive(true);
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BBSManager>.Instance.CreateLinkNotFoundPopup();
                return;
            }

            // Aims for two replies on each side of the target, clamped to the list bounds.
            int prevIndex = dataIndex - 2;
            int nextIndex = dataIndex + 2;

            if (prevIndex < 0)
            {
                prevIndex = 0;
            }

            if (nextIndex > replyDataList.Count - 1)
            {
                nextIndex = replyDataList.Count - 1;
            }

            int length = (nextIndex - prevIndex) + 1;
            // A window shorter than five at either end is stretched to five when more than five
            // replies exist. Example with 10 replies: a target at index 1 gives 0..3, so nextIndex
            // becomes 4; a target at 9 gives 7..9, so prevIndex becomes 5.
            if (replyDataList.Count > _addDataNum && length < _addDataNum)
            {
                if (prevIndex == 0)
                {
                    nextIndex = _addDataNum - 1;
                }
                else if (nextIndex == replyDataList.Count - 1)
                {
                    prevIndex = nextIndex - (_addDataNum - 1);
                }
            }

            else if (replyDataList.Count < _addDataNum && length < _addDataNum)
            {
                // With fewer than five replies the whole list is shown.
                prevIndex = 0;
                nextIndex = replyDataList.Count - 1;
            }

            // Offset of the target panel within the window, used for centring. The window is built
            // around dataIndex, so the loop always overwrites this value.
            int dataFocusIndex = 2;
            for (int i = prevIndex; i <= nextIndex; i++)
            {
                // Existing panels are reused from the first one onward; panel i - prevIndex
                // receives entry i.
                replyContentList[i - prevIndex].GetComponent<BBSReplyListBaseController>().SetData(replyDataList[i], false, true);
                if (replyDataList[i].reply_index == replyIndex)
                {
                    dataFocusIndex = i - prevIndex;
                }
            }

            // Panels beyond the target window are removed so every remaining panel matches the data range.
            for (int i = replyContentList.Count - 1; i > nextIndex - prevIndex; i--)
            {
                Destroy(replyContentList[i]);
                replyContentList.RemoveAt(i);
            }

            // The window now starts at prevIndex. Each paging button is shown only if replies
            // remain outside the window on its side.
            startDataIndex = prevIndex;
            endDataIndex = startDataIndex + (replyContentList.Count - 1);

            if (startDataIndex > 0)
            {
                AllViewButton.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                AllViewButton.transform.parent.gameObject.SetActive(false);
            }

            if (endDataIndex < replyDataList.Count - 1)
            {
                AddNewReplyButton.gameObject.SetActive(true);
            }
            else
            {
                AddNewReplyButton.gameObject.SetActive(false);
            }

            // With fewer than three replies the view is not recentred.
            if (replyDataList.Count < 3)
            {
                return;
            }

            RectTransform contentRectTransform = ScrollView.content.GetComponent<RectTransform>();
            RectTransform targetRectTransform = replyContentList[dataFocusIndex].GetComponent<RectTransform>();
            // lengthY is how far the target panel sits below the content origin. Moving the
            // content up by that distance, plus half the height of the scroll area's parent, minus
            // half the panel's height, aims to bring the target to the middle of the visible area.
            float lengthY = contentRectTransform.localPosition.y - targetRectTransform.localPosition.y;
            float scrollAreaHalfY = Mathf.Abs(ScrollView.transform.parent.GetComponent<RectTransform>().sizeDelta.y) / 2;
            contentRectTransform.localPosition = new Vector3(
                contentRectTransform.localPosition.x,
                contentRectTransform.localPosition.y + lengthY + scrollAreaHalfY - targetRectTransform.sizeDelta.y / 2,
                contentRectTransform.localPosition.z);
        }

        /// <summary>
        /// 投稿データ追加
        /// </summary>
        /// <param name="isPrevData"></param>
        private void AddViewReplyList(bool isPrevData)
        {
            // viewAmount is how many panels to try to add. startNum keeps the window start from
            // before this call.
            int viewAmount = 0;
            int startNum = startDataIndex;
            if (isPrevData)
            {
                // Older replies. Example: startDataIndex 12 becomes 7 and five panels are added;
                // startDataIndex 3 becomes 0 and three are added, which hides the button.
                if (startNum - _addDataNum > 0)
                {
                    startDataIndex = startNum - _addDataNum;
                    viewAmount = _addDataNum;
                    AllViewButton.transform.parent.gameObject.SetActive(true);
                }
                else
                {
                    startDataIndex = 0;
                    viewAmount = startNum;
                    AllViewButton.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                // Newer replies. The remaining count is Count - (endDataIndex + 1). Example at the
                // cap, with 50 panels, startDataIndex 0 and 60 replies: 10 remain, so
                // startDataIndex moves to 5, no panel is created, and the window becomes 5..54.
                if (replyDataList.Count - (endDataIndex + 1) > _addDataNum)
                {
                    if (replyContentList.Count >= _listMaxViewNum)
                    {
                        startDataIndex = startNum + _addDataNum;
                    }
                    viewAmount = _addDataNum;
                    AddNewReplyButton.gameObject.SetActive(true);
                }
                else
                {
                    viewAmount = replyDataList.Count - (endDataIndex + 1);
                    if (replyContentList.Count >= _listMaxViewNum)
                    {
                        startDataIndex = startNum + viewAmount;
                    }
                    else if (replyContentList.Count + viewAmount >= _listMaxViewNum)
                    {
                        // Adding every remaining reply would pass the cap, so the window is pinned
                        // to end at the last reply. Example: 48 panels from index 0 and 52 replies
                        // leave 4 remaining; startDataIndex becomes 2, two panels are added, and
                        // endDataIndex becomes 51.
                        startDataIndex = replyDataList.Count - _listMaxViewNum;
                    }
                    viewAmount = replyDataList.Count - (endDataIndex + 1);
                    AddNewReplyButton.gameObject.SetActive(false);
                }
            }

            // Panel count before adding; panels at this index or later are new and get true as
            // SetData's second argument.
            int creteIndex = replyContentList.Count;
            BBSBaseData lastData = null;
            Vector3 lastObjPos = Vector3.zero;
            // When appending newer replies, the last panel's reply and world position are saved so
            // ReplyViewUpdate can keep that reply at the same place on screen.
            if (replyContentList.Count != 0 && !isPrevData)
            {
                GameObject lastObj = replyContentList[replyContentList.Count - 1];
                lastData = lastObj.GetComponent<BBSReplyListBaseController>().bbsData;
                lastObjPos = lastObj.transform.position;
            }

            for (int i = 0; i < viewAmount; i++)
            {
                // Stops adding panels at the cap even when viewAmount asks for more.
                if (replyContentList.Count >= _listMaxViewNum)
                {
                    break;
                }

                // New panels are always appended at the end. Every panel then receives data again
                // from startDataIndex, so older replies appear at the top because the data shifts
                // down through the panels.
                GameObject newObj = Instantiate(ReplyListBasePrefab);
                newObj.transform.SetParent(ListArea.transform);
                RectTransform rect = newObj.GetComponent<RectTransform>();
                rect.localPosition = Vector3.zero;
                rect.localScale = Vector3.one;

                replyContentList.Add(newObj);
            }

            endDataIndex = startDataIndex + (replyContentList.Count - 1);

            for (int i = 0; i < replyContentList.Count; i++)
            {
                replyContentList[i].GetComponent<BBSReplyListBaseController>().SetData(replyDataList[startDataIndex + i], i < creteIndex ? false : true, true);
            }

            if (startDataIndex > 0)
            {
                AllViewButton.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                AllViewButton.transform.parent.gameObject.SetActive(false);
            }

            if (endDataIndex < replyDataList.Count - 1)
            {
                AddNewReplyButton.gameObject.SetActive(true);
            }
            else
            {
                AddNewReplyButton.gameObject.SetActive(false);
            }

            // Adding older replies jumps to the top; adding newer replies keeps the view steady
            // through the coroutine.
            if (isPrevData)
            {
                ScrollView.normalizedPosition = new Vector2(ScrollView.normalizedPosition.x, 1);
            }
            else
            {
                StartCoroutine(ReplyViewUpdate(lastData, lastObjPos));
            }
        }

        /// <summary>
        /// 取得したデータを1VFに反映させる
        /// </summary>
        /// <returns></returns>
        private IEnumerator ReplyViewUpdate(BBSBaseData lastData, Vector3 lastObjPos)
        {
            // Hides the content and waits one frame so layout can place the new panels. It then
            // finds the panel now showing lastData by id and moves the content by how far that
            // panel shifted. After one more frame the content is shown again.
            SetContentViewEnable(false);
            yield return 0;

            Vector3 pos = Vector3.zero;
            foreach (var value in replyContentList)
            {
                if (value.GetComponent<BBSReplyListBaseController>().bbsData.id == lastData.id)
                {
                    pos = value.transform.position;
                    break;
                }
            }

            // Example: if the reply was at y 100 and the new layout put it at 40, the content
            // moves up by 60 so the reply returns to 100.
            float length = lastObjPos.y -pos.y;
            RectTransform contentRectTransform = ScrollView.content.GetComponent<RectTransform>();
            contentRectTransform.position = contentRectTransform.position + new Vector3(0.0f, length, 0.0f);

            yield return 0;
            SetContentViewEnable(true);
        }

        /// <summary>
        /// 投稿情報の更新を行う
        /// </summary>
        public void UpdateFavorite()
        {
            ResetBalloonButton();
            // Does nothing more if the post is no longer in BBSManager's data.
            if (!Singleton<BBSManager>.Instance.BBSData.Data.ContainsKey(currentReplyId))
            {
                return;
            }

            BBSBaseData result = Singleton<BBSManager>.Instance.BBSData.Data[currentReplyId];

            targetController.SetData(result, true);

            if (!isScrollInfinite)
            {
                // List mode rebinds panels in place without moving the scroll position. A panel is
                // updated only if the reply at its position still has the same id; mismatched
                // panels are left unchanged.
                List<BBSBaseData> prevReplyDataList = new List<BBSBaseData>();
                for (int i = 0; i < result.reply.Count; i++)
                {
                    BBSBaseData newData = new BBSBaseData();
                    newData.Set(result.reply[i]);
                    newData.SetReplyIndex(i + 1);
                    if (!newData.IsDeletedData())
                    {
                        prevReplyDataList.Add(newData);
                    }
                }

                for (int i = 0; i < replyContentList.Count; i++)
                {
                    // Stops once the window runs past the fresh list, which can be shorter after
                    // deletions.
                    if (startDataIndex + i >= prevReplyDataList.Count)
                    {
                        break;
                    }
                    BBSReplyListBaseController prevReplyListBase = replyContentList[i].GetComponent<BBSReplyListBaseController>();
                    if (prevReplyListBase.bbsData.id != prevReplyDataList[startDataIndex + i].id)
                    {
                        continue;
                    }

                    if (!prevReplyDataList[startDataIndex + i].IsDeletedData())
                    {
                        prevReplyListBase.SetData(prevReplyDataList[startDataIndex + i], false, true);
                    }
                }
            }
            else
            {
                // Infinite mode reads replies by the string keys "1" to "n", rebuilds the banners,
                // and then restores the saved vertical scroll position.
                List<BBSBaseData> prevReplyDataList = new List<BBSBaseData>();

                if (result.reply.Count > 0)
                {
                    for (int i = 1; i <= result.reply.Count; i++)
                    {
                        BBSBaseData newData = new BBSBaseData();
                        newData.Set(result.reply[i.ToString()]);
                        newData.SetReplyIndex(i);
                        if (!newData.IsDeletedData())
                        {
                            prevReplyDataList.Add(newData);
                        }
                    }
                }

                float viewineY = ScrollView.normalizedPosition.y;
                scrollController.initBanner(prevReplyDataList, ReplyListBasePrefab, false);
                ScrollView.normalizedPosition = new Vector2(ScrollView.normalizedPosition.x, viewineY);
            }
        }

        /// <summary>
        /// 投稿情報の更新を行う
        /// </summary>
        public void UpdateReply()
        {
            if (!Singleton<BBSManager>.Instance.BBSData.Data.ContainsKey(currentReplyId))
            {
                return;
            }

            BBSBaseData result = Singleton<BBSManager>.Instance.BBSData.Data[currentReplyId];

            // Init rebuilds everything and scrolls to the top; the coroutine then moves the view
            // to the bottom, where the new reply is expected.
            Init(result);

            StartCoroutine(SetNormalizedPosition());
        }

        /// <summary>
        /// The content stays hidden across two fixed-update waits while the scroll view is set to
        /// its bottom, which is normalized y 0.
        /// </summary>
        private IEnumerator SetNormalizedPosition()
        {
            SetContentViewEnable(false);
            yield return new WaitForFixedUpdate();
            ScrollView.normalizedPosition = new Vector2(ScrollView.normalizedPosition.x, 0.0f);

            yield return new WaitForFixedUpdate();
            SetContentViewEnable(true);
        }

        /// <summary>
        /// Turns the visible graphics of the header, the active paging buttons and every panel off
        /// or on. GameObjects stay active, so layout keeps running while the content is hidden
        /// during a jump.
        /// </summary>
        private void SetContentViewEnable(bool flag)
        {
            ScrollView.verticalScrollbar.targetGraphic.enabled = flag;
            Image[] images = targetController.gameObject.GetComponentsInChildren<Image>();
            foreach (var value in images)
            {
                value.enabled = flag;
            }

            RawImage[] rawImages = targetController.gameObject.GetComponentsInChildren<RawImage>();
            foreach (var value in rawImages)
            {
                value.enabled = flag;
            }

            Text[] texts = targetController.gameObject.GetComponentsInChildren<Text>();
            foreach (var value in texts)
            {
                value.enabled = flag;
            }

            // Only buttons whose objects are active are touched, so hidden buttons stay hidden.
            if (AllViewButton.transform.parent.gameObject.GetActive())
            {
                AllViewButton.GetComponent<Image>().enabled = flag;
                AllViewButton.GetComponentInChildren<Text>().enabled = flag;
            }

            if (AddNewReplyButton.gameObject.GetActive())
            {
                AddNewReplyButton.GetComponent<Image>().enabled = flag;
                AddNewReplyButton.GetComponentInChildren<Text>().enabled = flag;
            }

            foreach (var content in replyContentList)
            {
                images = content.GetComponentsInChildren<Image>();
                foreach (var value in images)
                {
                    value.enabled = flag;
                }

                rawImages = content.GetComponentsInChildren<RawImage>();
                foreach (var value in rawImages)
                {
                    value.enabled = flag;
                }

                texts = content.GetComponentsInChildren<Text>();
                foreach (var value in texts)
                {
                    value.enabled = flag;
                }
            }
        }

        /// <summary>
        /// リプライ投稿ポップアップ作成
        /// </summary>
        public void CreateReplyPopup()
        {
            GameObject newObj = Instantiate(ReplyPopupPrefab);
            // The popup is placed beside the header under the header's parent, with zero position,
            // unit scale and zero sizeDelta.
            newObj.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.gameObject.transform.parent);
            RectTransform rect = newObj.GetComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            rect.sizeDelta = Vector2.zero;

            newObj.GetComponent<BBSReplyPopupController>().SetTargetData(targetData);
        }

        public void ResetList()
        {
            // List mode destroys its own panels; infinite mode asks scrollController to remove its
            // banners.
            if (!isScrollInfinite)
            {
                foreach (var tmpObj in replyContentList)
                {
                    Destroy(tmpObj);
                }
                replyContentList.Clear();
            }
            else
            {
                scrollController.DestroyBanner();
            }
        }

        /// <summary>
        /// リプライボタンをリセットする.
        /// </summary>
        public void ResetBalloonButton()
        {
            // In infinite mode replyContentList is empty, so only the header's balloon is hidden.
            targetController.PostBalloonBtnObject.SetActive(false);
            foreach (var obj in replyContentList)
            {
                obj.GetComponent<BBSReplyListBaseController>().PostBalloonBtnObject.SetActive(false);
            }
        }

        /// <summary>
        /// 作成日時を変換する
        /// </summary>
        /// <param name="timeData"></param>
        /// <returns></returns>
        public static List<string> ConvertTimeData(string timeData)
        {
            //日付を変換
            int ind = timeData.IndexOf(" ");
            // Expects the date and time to be separated by the first space, and the time to
            // contain a colon. For example, "YYYY-MM-DD hh:mm:ss" becomes "YYYY/MM/DD" and
            // "hh:mm". Without a space or a colon, Substring gets a negative length and throws.
            string tmpData = timeData.Substring(0, ind);
            tmpData = tmpData.Replace('-', '/');

            //時間を変換
            string tmpTime = timeData.Substring(ind + 1);
            // Cutting at the last colon drops the seconds.
            ind = tmpTime.LastIndexOf(":");
            tmpTime = tmpTime.Substring(0, ind);

            return new List<string>() { tmpData, tmpTime };
        }
    }
}
