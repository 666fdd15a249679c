/*
 * Report popup for one chat line. It shows a clone of the reported line, lets the player pick a
 * report category from a drum-roll list and type a reason, then posts these with the line's text
 * and sender id. Start takes the first ReportType entry as the default and wires the close, report
 * and category buttons; SetObject supplies the text and id that Report later sends.
 * CreateCategoryDramScroll rebuilds the list each time it opens and writes the pick into
 * focusIndex, categoryID and categoryName. SetDramRollFocus uses focusIndex to scroll a reopened
 * list to the current choice. Closing goes through DestroyEvent, which waits for the close
 * animation before destroying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

namespace BattleLobby
{
    public class ChatReportPopupController : MonoBehaviour
    {
        private const string url = "api/quest/multi/chat/report";
        [SerializeField] private GameObject PostParentBasePrefab;
        [SerializeField] private GameObject PostReplyBasePrefab;
        [SerializeField] private GameObject ReportDramRollPrefab;
        [SerializeField] private GameObject DramBasePrefab;
        [SerializeField] private GameObject ListArea;
        [SerializeField] private Button ReportButton;
        [SerializeField] private Button CloseButton;
        [SerializeField] private Button CategoryButton;
        [SerializeField] private UnityEngine.UI.InputField_Fix DetailInput;
        [SerializeField] private OnEventWaitAnimator WaitAnim;
        private GameObject DramScrollObj;
        private Color WarningColor = Color.red;
        private string ReportText = string.Empty;
        /// <summary>
        /// Position of the chosen category in ReportType order; used to scroll a reopened list to
        /// it.
        /// </summary>
        private int focusIndex;
        private int categoryID;
        private string categoryName;
        /// <summary>
        /// Set once closing begins, so the category list can no longer be opened during the close
        /// animation.
        /// </summary>
        private bool destroyFlag;
        /// <summary>
        /// Placeholder colour captured in Start, before any warning recolouring.
        /// </summary>
        private Color defaultColor;

        private long ReportuuId;

        private void Start()
        {
            // ReportType needs at least one entry, since First throws on an empty sequence.
            var item = Singleton<ChatDataBase>.Instance.ReportType.First();
            focusIndex = 0;
            categoryID = item.Key;
            categoryName = item.Value;
            // Child index 2 of CategoryButton holds its label; the same child is rewritten on
            // every pick.
            CategoryButton.transform.GetChild(2).GetComponent<Text>().text = categoryName;
            defaultColor = DetailInput.placeholder.color;
            // Close fires only once. After DestroyEvent it removes the last back-button event,
            // which pairs with the registration at the end of Start.
            CloseButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Subscribe(_ =>
                {
                    DestroyEvent();
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                });

            // First followed by Repeat resubscribes after every click, so each click is handled
            // separately and the button stays live.
            ReportButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat()
                .Subscribe(_ =>
                {
                    Report();
                });

            CategoryButton.OnClickAsObservable()
                    .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                    .First()
                    .Repeat()
                .Subscribe(_ =>
                {
                    CreateCategoryDramScroll();
                });

            // A back-button press runs DestroyEvent directly.
            Singleton<BackButtonManager>.Instance.SetEvent(this, DestroyEvent);
        }

        private void DestroyEvent()
        {
            destroyFlag = true;
            // Destruction waits until the animator's PopupFlag boolean is false, so the close
            // animation finishes first.
            WaitAnim.WaitBooleanEndEvent("PopupFlag", false, () => { Destroy(gameObject); });
        }

        public void SetObject(GameObject Obj, string text, long uuid)
        {
            // The source object is cloned, not moved, so the chat line stays in the chat list.
            GameObject Object = (GameObject)Instantiate(Obj);
            RectTransform ObjectTransform = Object.GetComponent<RectTransform>();
            ObjectTransform.SetParent(ListArea.transform);
            ObjectTransform.localPosition = Vector3.zero;
            ObjectTransform.localScale = Vector3.one;
            ObjectTransform.sizeDelta = Vector3.zero;
            ReportText = text;
            ReportuuId = uuid;
        }

        private void Report()
        {
            // An empty reason sends nothing; the placeholder is recoloured instead.
            if (DetailInput.text == string.Empty)
            {
                DetailInput.placeholder.color = DetailInput.text == string.Empty ? WarningColor : defaultColor;
                return;
            }
            StartCoroutine(ConnectReport());
        }

        private IEnumerator ConnectReport()
        {
            Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
            Dictionary<string, string> QueryParams = new Dictionary<string, string>();
            // rtype is the chosen category key, ruid the sender id, text the reported message and
            // reason the typed detail.
            QueryParams.Add("rtype", categoryID.ToString());
            QueryParams.Add("ruid", ReportuuId.ToString());
            QueryParams.Add("text", ReportText.ToString());
            QueryParams.Add("reason", DetailInput.text);
            using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + url, QueryParams, true, true))
            {
                // The reply is not inspected. Once the request completes, the popup closes
                // whatever the result.
                while (!nr.IsDone)
                    yield return 0;
                Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
                DestroyEvent();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            }
        }

        private void CreateCategoryDramScroll()
        {
            // Ignored once closing has begun.
            if (destroyFlag)
            {
                return;
            }
            // Only one category list exists at a time; an older one is replaced.
            if (DramScrollObj != null)
            {
                Destroy(DramScrollObj);
            }
            DramScrollObj = (GameObject)Instantiate(ReportDramRollPrefab);
            // Parented under the popup's first child, so the list shows inside the popup.
            DramScrollObj.transform.SetParent(this.gameObject.transform.GetChild(0));
            Singleton<GameUIManager>.Instance.InitRectTransform(DramScrollObj, Vector3.one);
            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            controller.Init(20f, 0.175f);

            List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
            // Copied into a list so each entry can be reached by index, matching focusIndex.
            foreach (KeyValuePair<int, string> item in Singleton<ChatDataBase>.Instance.ReportType)
            {
                list.Add(item);
            }

            for (int i = 0; i < list.Count; i++)
            {
                GameObject contentObj = (GameObject)Instantiate(DramBasePrefab);
                contentObj.transform.SetParent(controller.Content.transform);
                RectTransform contentTransform = contentObj.GetComponent<RectTransform>();
                contentTransform.localPosition = Vector3.zero;
                contentTransform.localScale = Vector3.one;
                contentTransform.localRotation = Quaternion.identity;
                contentTransform.sizeDelta = Vector2.zero;
                controller.ContentsList.Add(contentObj);
                LimitingDistanceClick contentsEventObj = contentObj.GetComponent<LimitingDistanceClick>();
                Text contentsText = contentObj.transform.GetChild(0).GetComponent<Text>();

                // Per-iteration copies: the lambda captures these rather than the shared loop
                // variable, so each entry keeps its own index and key.
                int index = i;
                int typeID = list[i].Key;
                contentsText.text = list[i].Value;
                contentsEventObj.OnClick.AddListener(() =>
                {
                    // Tapping the entry that GetNearObject returns confirms it; tapping any other
                    // entry only scrolls the list to it. For example, with three entries and the
                    // second nearest, tapping the third scrolls and tapping the second selects.
                    GameObject nearObj = controller.GetNearObject();
                    if (nearObj == contentObj)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                        focusIndex = index;
                        categoryID = typeID;
                        categoryName = contentsText.text;
                        Destroy(DramScrollObj);
                        // Removes the last back-button event once the list is destroyed.
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        // Updates the button label through the same child that Start wrote to.
                        CategoryButton.transform.GetChild(2).GetComponent<Text>().text = contentsText.text;
                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                        controller.MoveTargetObject(contentObj);
                    }
                });
            }
            // Focusing is skipped for a list with a single entry. The coroutine is started by its
            // name.
            if (controller.ContentsList.Count > 1)
            {
                StartCoroutine("SetDramRollFocus");
            }
        }

        private IEnumerator SetDramRollFocus()
        {
            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            // focusIndex 0 is the first entry, which is already in place.
            if (focusIndex <= 0)
            {
                yield break;
            }
            // Input, the scrollbar graphic and the labels are hidden while the content jumps, so
            // no in-between frame shows and no tap lands.
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
            controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = false;
            foreach (GameObject container in controller.ContentsList)
            {
                container.transform.GetChild(0).GetComponent<Text>().enabled = false;
            }
            // Waits one frame so the new entries have been laid out before their positions are
            // read.
            yield return 0;
            // Offset of the focused entry from the first. For example, a first entry at y 0 and a
            // focused entry at y -120 give -120, so the content moves from y to y + 120. That
            // brings the focused entry to where the first one sat.
            float length = controller.ContentsList[focusIndex].GetComponent<RectTransform>().localPosition.y - controller.ContentsList[0].GetComponent<RectTransform>().localPosition.y;
            RectTransform rt = controller.Content.GetComponent<RectTransform>();
            rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - length, rt.localPosition.z);
            foreach (GameObject container in controller.ContentsList)
            {
                container.transform.GetChild(0).GetComponent<Text>().enabled = true;
            }
            controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = true;
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
        }


        private IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
        {
            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;
            RectTransform controllerRt = controller.Content.GetComponent<RectTransform>();
            bool isAdd = length > 0 ? true : false;
            float nowY = controllerRt.localPosition.y;
            float nextY = controllerRt.localPosition.y + length;
            float dis = length * 2 / controller.ReturnTime / Application.targetFrameRate;
            if (nowY != nextY)
            {
                int time_count = 0;
                int max_count = (int)(Mathf.Abs(length) / controller.ReturnTime);
                while (true)
                {
                    controllerRt.localPosition = new Vector3(
                        controllerRt.localPosition.x,
                        controllerRt.localPosition.y + dis,
                        controllerRt.localPosition.z
                    );
                    if ((isAdd && controllerRt.localPosition.y >= nextY) ||
                        (!isAdd && controllerRt.localPosition.y <= nextY)
                    )
                    {
                        break;
                    }
                    time_count++;
                    if (time_count > max_count)
                    {
                        break;
                    }
                    yield return 0;
                }
                controllerRt.localPosition = new Vector3(
                    controllerRt.localPosition.x,
                    nextY,
                    controllerRt.localPosition.z
                );
            }
            yield break;
        }
    }
}
