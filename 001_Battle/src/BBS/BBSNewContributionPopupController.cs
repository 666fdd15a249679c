/*
 * Runs the new-post popup. It collects a title, a body and a URL, limits and cleans each field
 * while typing and when editing ends, and on Post sends a NewContribution request through
 * BBSTransmissionManager with the chosen category, then closes. Closing goes through DestroyEvent,
 * which sets destroyFlag, disables BackButtonManager until the exit animation ends, and then
 * destroys the object; while destroyFlag is set, no further post or category picker starts. The
 * body switches between its editable text and a read-only ViewDetailInputText copy where link
 * markers become a label, and endEdited keeps that switch from being undone in the same frame. The
 * category picker is a drum-roll popup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

namespace BBS
{
    public class BBSNewContributionPopupController : MonoBehaviour
    {
        [SerializeField]
        private GameObject PostDramRollPrefab = null;
        [SerializeField]
        private GameObject DramBasePrefab = null;
        [SerializeField]
        private GameObject MoivieLabelObject = null;
        [SerializeField]
        private Button PostButton = null;
        [SerializeField]
        private Button CloseButton = null;
        [SerializeField]
        private Button CategoryButton = null;
        [SerializeField]
        private InputField_Fix TitleInput = null;
        [SerializeField]
        private InputField_Fix DetailInput = null;
        [SerializeField]
        private InputField_Fix UrlInput = null;
        [SerializeField]
        private OnEventWaitAnimator WaitAnim = null;
        [SerializeField]
        private Text ViewDetailInputText = null;

        /// <summary>
        /// Byte budget for the title, measured with BBSDataController.GetByteSize; both the
        /// per-character check and the end-of-edit cut use it.
        /// </summary>
        private const int _maxContentViewStrNum = 40;

        private GameObject DramScrollObj = null;
        /// <summary>
        /// Category sent with the post. It starts as Capture and changes only when a drum entry is
        /// confirmed.
        /// </summary>
        private ContentCategory category = ContentCategory.Capture;
        /// <summary>
        /// Set once closing starts; NewContribution and CreateCategoryDramScroll return at once
        /// while it is true.
        /// </summary>
        private bool destroyFlag = false;
        private Color WarningColor = Color.red;
        private Color defaultColor;
        private string defaultText;
        private string errorText = "そのURLは無効です";
        /// <summary>
        /// True from the body's end of edit until EndEditWait clears it one frame later. While
        /// true, text changes do not switch back to the editable view.
        /// </summary>
        private bool endEdited = false;

        private void Start()
        {
            // Both values are taken from the placeholders before any warning is shown. The
            // DetailInput placeholder color is reused for all fields when a warning is cleared.
            defaultColor = DetailInput.placeholder.color;
            defaultText = UrlInput.placeholder.GetComponent<Text>().text;

            // イベント設定
            SetButtonEvent();
            // Listeners are attached before the URL field may be hidden below, so they exist
            // either way.
            SetInputFieldEvent();

            //オープンレックのアクティブでない場合はオブジェクトを非表示にする
            if (!Singleton<BBSManager>.Instance.ActiveOpenrec)
            {
                // When ActiveOpenrec is false the movie label and URL field are hidden, but
                // UrlInput.text is still passed to GetContributionData.
                MoivieLabelObject.SetActive(false);
                UrlInput.gameObject.SetActive(false);
            }
        }

        private void DestroyEvent()
        {
            // The flag is set first so clicks during the exit animation are ignored.
            // BackButtonManager stays disabled until WaitBooleanEndEvent sees the animator's
            // PopupFlag false; then it is enabled again and the popup is destroyed.
            destroyFlag = true;
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            WaitAnim.WaitBooleanEndEvent("PopupFlag", false, () => {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(this.gameObject);
            });
        }

        /// <summary>
        /// イベントの設定
        /// </summary>
        private void SetButtonEvent()
        {
            //とじるボタン
            CloseButton.OnClickAsObservable().Where(_ => {
                // Close uses First() without Repeat(), so it fires at most once, and the popup's
                // back-key event is removed with it.
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            }).First().Subscribe(_ => {
                DestroyEvent();
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            });
            
            //投稿ボタン
            PostButton.OnClickAsObservable().Where(_ => {
                // Post and category use First().Repeat(), so they keep answering after each click;
                // two or more touches and a held Escape are filtered out.
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            }).First().Repeat().Subscribe(_ => {
                NewContribution();
            });
            
            //カテゴリボタン
            CategoryButton.OnClickAsObservable().Where(_ => {
                return UnityEngine.Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
            }).First().Repeat().Subscribe(_ => {
                CreateCategoryDramScroll();
            });
            
            //Androidバックキーの設定
            Singleton<BackButtonManager>.Instance.SetEvent(this, () => { DestroyEvent(); });
        }

        /// <summary>
        /// 入力フィールドに入力された際の文字数の設定や制御
        /// </summary>
        private void SetInputFieldEvent()
        {
            //最初と最後のスペースを削除
            TitleInput.onEndEdit.AddListener(_ => {
                // When the title edit ends, the title is cut to the budget with GetSubstringNum.
                // It is cleared entirely if it contains "@@bbs@", then trimmed. Example: a 45-byte
                // title is cut to the characters that fit in 40 bytes.
                int len = BBSDataController.GetByteSize(TitleInput.text);
                if (len > _maxContentViewStrNum)
                    TitleInput.text = TitleInput.text.Substring(0, BBSDataController.GetSubstringNum(TitleInput.text, _maxContentViewStrNum));
                if (TitleInput.text.IndexOf("@@bbs@") != -1)
                    TitleInput.text = string.Empty;
                TitleInput.text = TitleInput.text.Trim();
            });
            
            //文字制限
            TitleInput.onValidateInput += delegate (string input, int charIndex, char addedChar) {
                // Runs for each typed character. The current text's byte size gets 1 added for
                // characters in the listed ranges and 2 for any other, and above 40 the character
                // becomes '\0', which the InputField does not insert. Example: 39 bytes plus a
                // 2-byte character gives 41 and the character is rejected.
                addedChar = InputField_Fix.SurrogateRemove(addedChar);
                int len = BBSDataController.GetByteSize(input);
                if (addedChar < 129 || addedChar == 63728 || (addedChar >= 65377 && addedChar < 65440) || (addedChar >= 63729 && addedChar < 63732))
                    len++;
                else
                    len += 2;

                if (len > _maxContentViewStrNum)
                    addedChar = '\0';
                return addedChar;
            };

            //テキストが書き換わった場合は入力表示に戻す
            DetailInput.textComponent.ObserveEveryValueChanged(a => a.text).Where(_ => !endEdited).Subscribe(_ => {
                DetailInput.textComponent.gameObject.SetActive(true);
                ViewDetailInputText.gameObject.SetActive(false);
            }).AddTo(this.gameObject);

            DetailInput.onValueChange.AddListener(_ => {
                // Each change strips multi-byte characters through InputField_Fix.RemoveMultiByte
                // and returns to the editable view.
                DetailInput.text = InputField_Fix.RemoveMultiByte(DetailInput.text);
                DetailInput.textComponent.gameObject.SetActive(true);
                ViewDetailInputText.gameObject.SetActive(false);
            });

            DetailInput.onEndEdit.AddListener(_ => {
                // After trimming, builds the display copy. Each non-greedy, case-insensitive match
                // of "@@bbs@…@@" becomes the label 【BBSリンク】, with a line break added before or
                // after it unless one is already there.
                DetailInput.text = DetailInput.text.Trim();

                string pattern = "@@bbs@.*?@@";
                Regex rg = new Regex(pattern, RegexOptions.IgnoreCase);
                MatchCollection mc = rg.Matches(DetailInput.text);

                ViewDetailInputText.text = DetailInput.text;
                foreach (Match match in mc)
                    if (match.Value != null && match.Success)
                    {
                        //カーソル位置だと取れなくなるので、直前まで表示されてたのからマッチングをとって改行を加える
                        int startCount = ViewDetailInputText.text.IndexOf(match.Value);
                        // startCount is searched in the display text, which earlier replacements
                        // may already have changed, and Replace swaps every occurrence of that
                        // match. Example: "a@@bbs@1@@b" gives startCount 1, 'a' before and 'b'
                        // after, so both breaks are added: "a\n【BBSリンク】\nb".
                        bool isAddFront = false;
                        bool isAddBack = false;
                        if (startCount > 0)
                            isAddFront = ViewDetailInputText.text[startCount - 1] != '\n';
                        if (ViewDetailInputText.text.Length > startCount + match.Value.Length)
                            isAddBack = ViewDetailInputText.text[startCount + match.Value.Length] != '\n';
                        string addStr = (isAddFront ? "\n" : string.Empty) + "【BBSリンク】" + (isAddBack ? "\n" : string.Empty);

                        ViewDetailInputText.text = ViewDetailInputText.text.Replace(match.Value, addStr);
                    }
                // The copy replaces the editable text, and endEdited holds that view against the
                // value watcher for one frame. The coroutine starts only while the object is
                // active, because Unity will not run coroutines on an inactive object.
                DetailInput.textComponent.gameObject.SetActive(false);
                ViewDetailInputText.gameObject.SetActive(true);
                endEdited = true;
                
                if (this.gameObject.GetActive())
                    StartCoroutine(EndEditWait());
            });

            //URLに対する制御
            UrlInput.onEndEdit.AddListener(_ => {
                // The URL must start with this prefix at index 0 or be empty. Any other text is
                // cleared, and the placeholder shows errorText in WarningColor; a valid or empty
                // entry restores the default placeholder color and text.
                string warningHead = "https://www.openrec.tv/";
                UrlInput.text = UrlInput.text.Trim();
                if (UrlInput.text.IndexOf(warningHead) != 0 && UrlInput.text != string.Empty)
                {
                    UrlInput.placeholder.color = WarningColor;
                    UrlInput.placeholder.GetComponent<Text>().text = errorText;
                    UrlInput.text = string.Empty;
                }
                else
                {
                    UrlInput.placeholder.color = defaultColor;
                    UrlInput.placeholder.GetComponent<Text>().text = defaultText;
                }
            });
            
            //全角=>半角を適用する
            UrlInput.onValidateInput += delegate (string input, int charIndex, char addedChar) {
                // Each typed character is mapped through BBSData.ConvData when it has an entry
                // there, and is kept as it is otherwise.
                addedChar = InputField_Fix.SurrogateRemove(addedChar);
                addedChar = Singleton<BBSManager>.Instance.BBSData.ConvData.ContainsKey(addedChar) ? Singleton<BBSManager>.Instance.BBSData.ConvData[addedChar] : addedChar;
                return addedChar;
            };
        }

        private IEnumerator EndEditWait()
        {
            // Waits one frame before clearing endEdited, so the switch made in onEndEdit survives
            // that frame's text change.
            yield return 0;
            endEdited = false;
            yield break;
        }

        /// <summary>
        /// 投稿するボタンが押された際に流れる挙動
        /// </summary>
        private void NewContribution()
        {
            // Once closing has started, the post is not sent again.
            if (destroyFlag)
                return;
            // Title and body are both required. An empty field gets the warning placeholder color,
            // the other gets the default color, and nothing is sent.
            if (TitleInput.text == string.Empty || DetailInput.text == string.Empty)
            {
                TitleInput.placeholder.color = TitleInput.text == string.Empty ? WarningColor : defaultColor;
                DetailInput.placeholder.color = DetailInput.text == string.Empty ? WarningColor : defaultColor;
                return;
            }
            //押したので戻るを削除
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            // The category goes into the post data as its int value, and paging is reset to offset
            // 0 before the request is sent.
            BBSBaseData data = BBSBaseData.GetContributionData((int)category, TitleInput.text, DetailInput.text, UrlInput.text);
            Singleton<BBSManager>.Instance.CurrentOffset = 0;
            Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.NewContribution, data);
            DestroyEvent();
        }


        #region 投稿作成ドラム
        /// <summary>
        /// 投稿ジャンルを選択するドラムロール
        /// </summary>
        private void CreateCategoryDramScroll()
        {
            // No picker opens once closing has started; an open picker is destroyed and rebuilt.
            if (destroyFlag)
                return;
            if (DramScrollObj != null)
                Destroy(DramScrollObj);
            DramScrollObj = Instantiate(PostDramRollPrefab);
            // Placed under the popup's first child, so it is destroyed along with the popup.
            DramScrollObj.transform.SetParent(this.gameObject.transform.GetChild(0));
            GameUIManager.Instance.InitRectTransform(DramScrollObj, Vector3.one);

            ScrollDramRollController controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            controller.Init(20, 0.175f);

            //メニュー追加
            for (int i = 0; i < Enum.GetNames(typeof(ContentCategory)).Length; i++)
            {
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
                ContentCategory type = ContentCategory.Capture;
                // Index 0 maps to Capture and 1 to Question; any higher index stays Capture.
                switch (i)
                {
                    case 0:
                        type = ContentCategory.Capture;
                        break;
                    case 1:
                        type = ContentCategory.Question;
                        break;
                }
                contentText.text = BBSDataController.GetContentCategryName(type);
                limit.OnClick.AddListener(() => {

                    GameObject nearObj = controller.GetNearObject();
                    //同じだったら
                    if (nearObj == contentObj)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                        // Confirming stores the category, closes the picker, removes its back-key
                        // event and copies the entry's label onto the category button.
                        category = type;
                        Destroy(DramScrollObj);

                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                        CategoryButton.transform.GetChild(2).GetComponent<Text>().text = contentText.text;
                    }
                    //違ったら中央に持ってくる
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                        controller.MoveTargetObject(contentObj);
                    }
                });
            }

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
            // focusIndex is the category's int value minus one, and the jump runs only when it is
            // above 0. Example: a value of 2 gives index 1, and Content moves by minus the y gap
            // between entries 1 and 0.
            int focusIndex = (int)category - 1;
            if (focusIndex <= 0)
                yield break;
            // Input, the scrollbar graphic and the labels are hidden while positions wait one
            // frame, and all are restored after the move.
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
        /// Moves Content toward targetObj in per-frame steps of length × DramScrollSpeed /
        /// ReturnTime / targetFrameRate. It stops at nextY or after more than |length| / ReturnTime
        /// steps, then snaps exactly to nextY.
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
            if (nowY != nextY)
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
