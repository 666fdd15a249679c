/*
 * Runs the bulletin-board menu bar. The back, sort, post and search buttons each write into the
 * shared BBSManager state, and sort and search then ask BBSTransmissionManager for the list again
 * from offset 0. Sorting opens a drum-roll popup with one entry per BBSSortType value: tapping the
 * entry nearest the centre applies it and closes the popup, and tapping any other entry scrolls it
 * to the centre. SetButtonActive switches between the main-list layout and a layout where only the
 * back button shows. Start calls Init, which needs the serialized references already assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

namespace BBS
{
    public class BBSMenuController : Singleton<BBSMenuController>
    {
        [SerializeField]
        private GameObject NewPostPopupPrefab = null;
        [SerializeField]
        private GameObject SortDramPopupPrefab = null;
        [SerializeField]
        private GameObject DramBasePrefab = null;
        [SerializeField]
        private Button BackButton = null;
        public Button SortButton = null;
        [SerializeField]
        private Button ContributionButton = null;
        [SerializeField]
        private Button SearchButton = null;
        [SerializeField]
        private InputField_Fix SearchInput = null;

        /// <summary>
        /// The sort popup that is open now, or null. CreateSortDramScrollPopup replaces it, and
        /// both coroutines read its ScrollDramRollController, so it must be set when they run.
        /// </summary>
        private GameObject DramScrollObj = null;

        private void Start()
        {
            Init();
        }

        private void Update()
        {

        }

        private void Init()
        {
            // Writes the current sort's name into the button's third child (index 2), so the label
            // matches BBSManager before any tap.
            SortButton.transform.GetChild(2).GetComponent<Text>().text = BBSDataSortManager.GetSortName((int)Singleton<BBSManager>.Instance.CurrentSortType);

            //最初のクリック以外を無視する
            BackButton.OnClickAsObservable().Where(_ => {
                // Lets a click through only with fewer than two touches and Escape not held, so a
                // multi-touch tap or a held back key does not fire the button; First().Repeat()
                // takes one click and then subscribes again.
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            }).First().Repeat().Subscribe(_ => {
                // After the view returns to the main list, the newest registered back-key event is
                // also removed from BackButtonManager.
                PushBackButtonProcess();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            });

            //最初のクリック以外を無視する
            SortButton.OnClickAsObservable().Where(_ => {
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            } ).First().Repeat().Subscribe(_ => {
                CreateSortDramScrollPopup();
            });

            //最初のクリック以外を無視する
            ContributionButton.OnClickAsObservable().Where(_ => {
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            }).First().Repeat().Subscribe(_ => {
                CreateContributionPopup();
            });

            SearchButton.OnClickAsObservable().Where(_ => {
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            }).First().Repeat().Subscribe(_ => {
                // Paging is reset to 0 and the typed text is stored in currentSearchWard, both
                // before the GetList request is sent.
                Singleton<BBSManager>.Instance.CurrentOffset = 0;
                Singleton<BBSManager>.Instance.currentSearchWard = SearchInput.text;
                Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.GetList);
            });

            // Starts in the main-list layout: sort and search are shown and back is hidden.
            SetButtonActive(true);
        }

        /// <summary>
        /// Stores the chosen sort and rewinds to offset 0 before GetList is sent, so the request
        /// follows the updated BBSManager values.
        /// </summary>
        private void ListSort(BBSSortType type)
        {
            Singleton<BBSManager>.Instance.CurrentSortType = type;
            Singleton<BBSManager>.Instance.CurrentOffset = 0;
            Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.GetList);
        }

        #region 投稿作成ポップアップ
        private void CreateContributionPopup()
        {
            // The post popup is placed under the HeaderController's parent, and its RectTransform
            // is reset to zero sizeDelta, origin position and unit scale, so it takes the size its
            // prefab anchors give.
            GameObject popup = Instantiate(NewPostPopupPrefab);
            popup.transform.SetParent(SingletonMonoBehaviour<HeaderController>.Instance.transform.parent);
            RectTransform rt = popup.GetComponent<RectTransform>();
            rt.sizeDelta = Vector2.zero;
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
        }
        #endregion

        #region ボタンの設定
        /// <summary>
        /// true shows the sort button and the search field's parent object and hides back; false
        /// does the reverse.
        /// </summary>
        public void SetButtonActive(bool isMainList)
        {
            SortButton.gameObject.SetActive(isMainList);
            BackButton.gameObject.SetActive(!isMainList);
            SearchButton.transform.parent.gameObject.SetActive(isMainList);
        }

        public void PushBackButtonProcess()
        {
            Singleton<BBSManager>.Instance.ReturnReplyList();
            SetButtonActive(true);
        }
        #endregion

        #region 並び替え用ダイヤルスクロール
        private void CreateSortDramScrollPopup()
        {
            // Only one sort popup exists at a time: an earlier one is destroyed before the new one
            // is built.
            if (DramScrollObj != null)
                MonoBehaviourCustom.Destroy(DramScrollObj);
            DramScrollObj = Instantiate(SortDramPopupPrefab);
            DramScrollObj.transform.SetParent(Singleton<BBSManager>.Instance.Root.transform);
            GameUIManager.Instance.InitRectTransform(DramScrollObj, Vector3.one);

            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            controller.Init(20, 0.175f);

            //メニュー追加
            for (int i = 0; i < Enum.GetNames(typeof(BBSSortType)).Length; i++)
            {
                // One entry per BBSSortType name. The loop index is cast to the enum, so entry i
                // stands for enum value i.
                GameObject contentObj = Instantiate(DramBasePrefab);
                contentObj.transform.SetParent(controller.Content.transform);
                RectTransform rt = contentObj.GetComponent<RectTransform>();
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.localRotation = Quaternion.identity;
                rt.sizeDelta = Vector2.zero;

                controller.ContentsList.Add(contentObj);

                LimitingDistanceClick limit = contentObj.GetComponent<LimitingDistanceClick>();
                Text contentText = contentObj.transform.GetChild(0).GetComponent<Text>();
                // type, contentObj and contentText are declared inside the loop, so each listener
                // captures its own entry and not the last one.
                BBSSortType type = BBSSortType.Contribution;
                type = (BBSSortType)i;
                contentText.text = BBSDataSortManager.GetSortName(i);
                limit.OnClick.AddListener(() => {
                    // A tap on the entry the controller reports as nearest the centre confirms the
                    // choice; a tap on any other entry only scrolls to it.
                    GameObject nearObj = controller.GetNearObject();
                    
                    //同じだったら
                    if (nearObj == contentObj)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                        ListSort(type);

                        // Unity's == treats the destroyed object as null, so a later
                        // CreateSortDramScrollPopup does not destroy it twice.
                        MonoBehaviourCustom.Destroy(DramScrollObj);

                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                        SortButton.transform.GetChild(2).GetComponent<Text>().text = contentText.text;
                    }
                    //違ったら中央に持ってくる
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                        controller.MoveTargetObject(contentObj);
                    }
                });
            }

            // With more than one entry, a coroutine started by name scrolls the drum to the
            // current sort.
            if (controller.ContentsList.Count > 1)
                StartCoroutine("SetDramRollFocus");
        }

        /// <summary>
        /// 初期位置をセットする
        /// </summary>
        /// <returns></returns>
        private IEnumerator SetDramRollFocus()
        {
            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            // focusIndex is the current sort's enum value; at 0 the first entry already sits in
            // place and nothing moves. Example: value 2 takes the y gap between entries 2 and 0
            // and moves Content by minus that gap.
            int focusIndex = (int)Singleton<BBSManager>.Instance.CurrentSortType;
            if (focusIndex <= 0)
                yield break;
            // Entry positions are read only after waiting one frame. Until then input, the
            // scrollbar graphic and all labels are hidden, and they are turned back on after the
            // jump.
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
            controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = false;
            foreach (GameObject obj in controller.ContentsList)
                obj.transform.GetChild(0).GetComponent<Text>().enabled = false;
            yield return 0;

            float length = controller.ContentsList[focusIndex].GetComponent<RectTransform>().localPosition.y - controller.ContentsList[0].GetComponent<RectTransform>().localPosition.y;
            RectTransform rt = controller.Content.GetComponent<RectTransform>();
            rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - length, rt.localPosition.z);
            foreach (GameObject obj in controller.ContentsList)
                obj.transform.GetChild(0).GetComponent<Text>().enabled = true;
            controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = true;
            Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
        }

        /// <summary>
        /// Moves Content by the y gap between nearObj and targetObj. Each frame adds dis = length ×
        /// DramScrollSpeed / ReturnTime / targetFrameRate, and the loop stops on reaching nextY or
        /// after more than |length| / ReturnTime steps, then snaps to nextY. Example: length 100
        /// with ReturnTime 0.5 caps the count at 200.
        /// </summary>
        private IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
        {
            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();

            float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;

            RectTransform controllerRt = controller.Content.GetComponent<RectTransform>();

            bool isAdd = length > 0 ? true : false;
            float nowY = controllerRt.localPosition.y;
            float nextY = controllerRt.localPosition.y + length;

            float dis = length * Singleton<BBSManager>.Instance.DramScrollSpeed / controller.ReturnTime / Application.targetFrameRate;
            if(nowY != nextY)
            {
                int time_count = 0;
                int max_count = (int)(Mathf.Abs(length) / controller.ReturnTime);
                while (true)
                {
                    controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis, controllerRt.localPosition.z);
                    if (isAdd && controllerRt.localPosition.y >= nextY || !isAdd && controllerRt.localPosition.y <= nextY)
                        break;

                    ++time_count;
                    if (time_count > max_count)
                        break;

                    yield return 0;
                }
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
            }
        }
        #endregion
    }
}
