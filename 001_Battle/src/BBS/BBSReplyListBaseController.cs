/*
 * Shows one bulletin-board reply row. It fills the name, date, time, body, favourite count, rank
 * and index texts from a data record, splits the body into plain-text copies and link buttons, and
 * loads the poster's icon from an asset bundle. SetData stores the record, rebuilds the body,
 * starts the icon load, wires the button handlers once and shows or hides the optional movie
 * button. The handlers read the stored record when clicked, so after another SetData call they act
 * on the newer record. The icon load runs LoadWithAlpha, then a waiting coroutine, then
 * LoadCoroutine and SetTex, and the RawImage stays hidden until that wait ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using System;

namespace BBS
{
    public class BBSReplyListBaseController : MonoBehaviour
    {
        /// <summary>
        /// 投稿ボタン用オブジェクト
        /// </summary>
        [SerializeField]
        public GameObject PostBalloonBtnObject;

        [SerializeField]
        private GameObject ReplyLinkButtonPrefab;

        [SerializeField]
        private GameObject ReportPopupPrefab;

        [SerializeField]
        private LimitingDistanceClick UserProfielButton;

        [SerializeField]
        private LimitingDistanceClick BalloonButton;

        [SerializeField]
        private LimitingDistanceClick FavoriteButton;

        [SerializeField]
        private LimitingDistanceClick ReportButton;

        [SerializeField]
        private LimitingDistanceClick UrlCopyButton;

        [SerializeField]
        private LimitingDistanceClick MoviewButton;

        [SerializeField]
        private UIAssetLoadController UserIconLoader;

        [SerializeField]
        private Text UserNameText;
        [SerializeField]
        private Text PostDateText;
        [SerializeField]
        private Text PostTimeText;
        [SerializeField]
        private Text DetailText;
        [SerializeField]
        private Text FavoriteText;
        [SerializeField]
        private Text MRText;
        [SerializeField]
        private Text ID;
        [SerializeField]
        private LongTap longTap;

        /// <summary>
        /// Holds the text clones and link buttons built for the body. ResetDetailText destroys and
        /// clears them before each rebuild, so repeated SetData calls do not pile up pieces.
        /// </summary>
        private List<GameObject> TextAreaObjList = new List<GameObject>();

        /// <summary>
        /// The long-press handler stores whether the post balloon was showing before the manager
        /// resets the balloons. The balloon click then shows the balloon only if it was hidden at
        /// that moment.
        /// </summary>
        private bool prevBaloonActive = false;

        /// <summary>
        /// Ensures the subscriptions are added once. Without it, each SetData call with
        /// canButtonEvent true would add another subscription, and one click would run its handler
        /// several times.
        /// </summary>
        private bool isButtonEventSet = false;

        public BBSBaseData bbsData
        {
            get;
            private set;
        }

        private Material mat;

        /// <summary>
        /// Counts above this cap are shown as the string below. For example, 9999 shows "9999" and
        /// 10000 shows "9999+".
        /// </summary>
        private const int _maxCount = 9999;
        private const string _maxCountStr = "9999+";

        void Start()
        {

        }

        void Update()
        {

        }

        private void SetButtonEvent()
        {
            if (isButtonEventSet)
            {
                return;
            }
            isButtonEventSet = true;
            // Where drops clicks made with two or more touches or while Escape is held.
            // First().Repeat() takes one accepted click and then subscribes again, so each
            // accepted click runs the handler once.
            UserProfielButton.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_ =>
            {
                // ユーザーのプロフィールページへ遷移
                Singleton<GameChatManager>.Instance.ctrlUserDetail.GetUserDetail(bbsData.user_id, PROFIEL_TYPE.NORMAL, string.Empty);
            });
            BalloonButton.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_ =>
            {
                // ポストボタンの表示
                Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
                PostBalloonBtnObject.SetActive(!prevBaloonActive);
            });
            FavoriteButton.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_ =>
            {
                AddFavorite();
            });
            ReportButton.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_ =>
            {
                // 投稿の報告ページへ遷移
                CreateReportPopup();
            });
            UrlCopyButton.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_ =>
            {
                // The link combines the manager's current quest context and reply target id with
                // this row's reply index.
                BBSLinkCreater.CreateLinkAndCopy(Singleton<BBSManager>.Instance.QuestID, (int)Singleton<BBSManager>.Instance.QuestType, Singleton<BBSManager>.Instance.DifficultyID, (int)Singleton<BBSManager>.Instance.EventType, Singleton<BBSManager>.Instance.StoryID, Singleton<BBSManager>.Instance.GetRplyTargetData().id, bbsData.reply_index);
            });

            // The movie button is optional. When it is missing, no handler is wired and
            // SetDataCoroutine returns before changing its visibility.
            if (MoviewButton != null)
            MoviewButton.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !(Input.GetKey(KeyCode.Escape))).First().Repeat().Subscribe(_ =>
            {
                Singleton<BBSManager>.Instance.CreateWebView(bbsData.movie_url);
                // ポストボタンの表示
                Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
            });

            // 長押しイベント
            longTap.onTap.AddListener((vec) => { prevBaloonActive = PostBalloonBtnObject.GetActive(); Singleton<BBSManager>.Instance.ResetReplyBalloonButton(); });
        }

        /// <summary>
        /// The coroutine has no yield return, so all of its work finishes within this
        /// StartCoroutine call.
        /// </summary>
        public void SetData(BBSBaseData data, bool canButtonEvent, bool canLinkButtonEvent)
        {
            StartCoroutine(SetDataCoroutine(data, canButtonEvent, canLinkButtonEvent));
        }

        private IEnumerator SetDataCoroutine(BBSBaseData data, bool canButtonEvent, bool canLinkButtonEvent)
        {
            bbsData = data;

            UserNameText.text = data.user_name;
            // Expects at least two entries: entry 0 goes to the date label and entry 1 to the time
            // label.
            List<string> timeData = BBSReplyListController.ConvertTimeData(data.post_time);
            PostDateText.text = timeData[0];
            PostTimeText.text = timeData[1];
            // DetailText serves as the prototype that SetDetailText clones for each text piece,
            // and SetDetailText hides it afterwards.
            DetailText.text = data.content;
            SetDetailText(data.content, canLinkButtonEvent);
            FavoriteText.text = data.favorite_count <= _maxCount ? data.favorite_count.ToString() : _maxCountStr;
            MRText.text = data.user_multi_rank.ToString();
            ID.text = data.reply_index.ToString();

            LoadImage();

            if (canButtonEvent)
            {
                SetButtonEvent();
            }

            if (MoviewButton == null)
            {
                yield break;
            }

            // Only an exactly empty URL hides the button. Any other value shows it.
            if (data.movie_url == string.Empty)
            {
                MoviewButton.gameObject.SetActive(false);
                yield break;
            }

            MoviewButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// ConvertText splits the body into pieces. Each piece becomes either a link button or a
        /// clone of DetailText, parented to the same container in the order the pieces arrive.
        /// </summary>
        private void SetDetailText(string detail, bool canButtonEvent)
        {
            ResetDetailText();

            // 　URLの変換及びテキストの分割
            string[] replaceText = BBSLinkCreater.ConvertText(detail);

            // 　リンクを判定するPatternの作成
            string pattern = @"@@bbs@.*?@@";
            // The lazy match runs from "@@bbs@" to the next "@@". For example, the piece
            // "@@bbs@abc@@" matches in full.
            Regex regex = new Regex(pattern,
                RegexOptions.IgnoreCase);

            // 　成形したテキストを判定し、リンク及びテキストの作成
            foreach (string text in replaceText)
            {
                // Skips empty pieces so that no blank Text objects are created.
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }

                Match m = regex.Match(text);

                // 　リンクだった場合
                if (m.Success
                    && m.Value.IndexOf("@@bbs@") == 0)
                {
                    // IndexOf is case-sensitive, so a piece becomes a link only when the match
                    // starts with lowercase "@@bbs@". Only the matched text is passed to the
                    // button.
                    GameObject linkButton = GameObject.Instantiate(ReplyLinkButtonPrefab);
                    // Shares DetailText's parent so that links and text pieces lay out together in
                    // creation order.
                    linkButton.transform.SetParent(DetailText.gameObject.transform.parent);
                    Singleton<GameUIManager>.Instance.InitRectTransform(linkButton, Vector3.one);
                    linkButton.GetComponent<BBSLinkButtonController>().SetData(m.Value, canButtonEvent);
                    TextAreaObjList.Add(linkButton);
                }
                else // 　テキストだった場合
                {
                    // After the first call the prototype is inactive, so its clones start inactive
                    // and must be activated explicitly.
                    GameObject dup = GameObject.Instantiate(DetailText.gameObject);
                    dup.transform.SetParent(DetailText.gameObject.transform.parent);
                    Singleton<GameUIManager>.Instance.InitRectTransform(dup, Vector3.one);
                    dup.SetActive(true);
                    dup.GetComponent<Text>().text = text;
                    TextAreaObjList.Add(dup);
                }
            }

            // 　プロトタイプの非表示
            DetailText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Must run before a rebuild. Otherwise pieces from the previous record would stay next to
        /// the new ones.
        /// </summary>
        private void ResetDetailText()
        {
            foreach (GameObject obj in TextAreaObjList)
            {
                GameObject.Destroy(obj);
            }
            TextAreaObjList.Clear();
        }

        private void LoadImage()
        {
            // Clears any material left from the previous icon before the new load starts.
            UserIconLoader.GetComponent<RawImage>().material = null;

            // Pads the id to four digits. For example, 7 gives "0007", and 12345 stays "12345".
            string imgIndex = string.Format("{0:D4}", bbsData.user_icon_id);
            // Removes any loading object left over, because LoadWithAlpha creates a new one.
            UserIconLoader.DestroyAssetLoadParentObj();
            // A null alpha path selects the single-texture coroutine.
            LoadWithAlpha("/Image/icon/User2/pe" + imgIndex + "_tex", null);
        }

        private void AddFavorite()
        {
            // Sends the favourite request only; the displayed count is not changed here.
            Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.Favorite, BBSBaseData.GetFavoriteData(bbsData));
        }

        private void CreateReportPopup()
        {
            GameObject popup = GameObject.Instantiate(ReportPopupPrefab);
            // Parented under the header's parent, then reset to the parent's origin with unit
            // scale and a zero size delta.
            popup.transform.SetParent(HeaderController.Instance.gameObject.transform.parent);
            RectTransform popupRectTransform = popup.GetComponent<RectTransform>();
            popupRectTransform.localPosition = Vector3.zero;
            popupRectTransform.localScale = Vector3.one;
            popupRectTransform.sizeDelta = Vector2.zero;
            // Passes the stored record, so the popup reports the reply currently shown in this
            // row.
            popup.GetComponent<BBSReportPopupController>().SetData(bbsData, false);
        }

        /// <summary>
        /// Hides the image and shows a loading object, then picks the coroutine by whether an alpha
        /// path was given.
        /// </summary>
        public void LoadWithAlpha(string FilePath, string alphaPath)
        {
            InitTex();
            UserIconLoader.MakeAssetLoadingObj(UserIconLoader.LoadUIsize, UserIconLoader.transform, null);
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
        /// Starts both loads at once and waits until each callback has set its flag.
        /// </summary>
        private IEnumerator LoadWithAlphaCoroutine(string FilePath, string alphaPath)
        {
            bool isColorEnd = false;
            bool isAlphaEnd = false;

            // 通常テクスチャ読み込み
            StartCoroutine(LoadCoroutine(FilePath, false, (result) =>
            {
                isColorEnd = true;
            }));

            // アルファテクスチャ読み込み
            StartCoroutine(LoadCoroutine(alphaPath, true, (result) =>
            {
                isAlphaEnd = true;
            }));

            // Each callback sets its flag whatever its result, so this loop ends even when a load
            // fails, and the loop waits one frame per pass.
            while (!isColorEnd || !isAlphaEnd)
            {
                yield return 0;
            }

            // ローディングオブジェクト削除
            UserIconLoader.DestroyAssetLoadParentObj();

            SetEndTexColor();
        }

        /// <summary>
        /// Same as the two-path version, but waits for the colour texture alone.
        /// </summary>
        private IEnumerator LoadWithAlphaCoroutine(string FilePath)
        {
            bool isColorEnd = false;

            // 通常テクスチャ読み込み
            StartCoroutine(LoadCoroutine(FilePath, false, (result) =>
            {
                isColorEnd = true;
            }));

            while (!isColorEnd)
            {
                yield return 0;
            }

            // ローディングオブジェクト削除
            UserIconLoader.DestroyAssetLoadParentObj();

            SetEndTexColor();
        }

        /// <summary>
        /// Polls the request until it is done. On success it applies the asset as a texture. On a
        /// timeout it starts another attempt and waits for it. After a timeout, endAction runs
        /// after the retry finishes but receives false, because it reports this request's error.
        /// Any other error applies nothing and reports false.
        /// </summary>
        private IEnumerator LoadCoroutine(string filePath, bool isAlpha, Action<bool> endAction)
        {
            // The using block disposes the request when the block exits.
            using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true, false, 0, string.Empty))
            {
                while (!nr.IsDone)
                {
                    yield return 0;
                }

                // 　エラーが無ければ続行
                if (nr.Error == null)
                {
                    SetTex(nr.AssetBundle, isAlpha);
                }
                else if (nr.isTimeout)
                {
                    // The retry passes a null callback, so only the outer call reports to the
                    // waiting coroutine.
                    yield return StartCoroutine(LoadCoroutine(filePath, isAlpha, null));
                }

                if (endAction != null)
                {
                    endAction(nr.Error == null);
                }
            }
        }

        /// <summary>
        /// Clears and hides the image so that the previous icon is not shown while the new one
        /// loads.
        /// </summary>
        private void InitTex()
        {
            RawImage color = UserIconLoader.GetComponent<RawImage>();
            if (color != null)
            {
                color.texture = null;
                color.enabled = false;
            }
        }

        /// <summary>
        /// Enables the image after the wait, including when the load reported an error.
        /// </summary>
        private void SetEndTexColor()
        {
            RawImage color = UserIconLoader.GetComponent<RawImage>();
            if (color != null)
            {
                color.enabled = true;
            }
        }


        private void SetTex(UnityEngine.Object asset, bool isAlpha)
        {
            // 描画オブジェクト取得
            RawImage img = UserIconLoader.GetComponent<RawImage>();

            SetTex2D(asset, img, isAlpha);
        }

        /// <summary>
        /// A colour asset always becomes the RawImage texture. An alpha asset is used only through
        /// the material, so it has no effect unless both the image's material and mat are set.
        /// </summary>
        private void SetTex2D(UnityEngine.Object asset, RawImage img, bool isAlpha)
        {
            if (!isAlpha)
            {
                img.texture = (Texture2D)asset;
            }

            // マテリアルが存在する時は更新
            if (img.material != null
                && mat != null)
            {
                if (!isAlpha)
                {
                    // Keeps the material's main texture in step with the RawImage texture assigned
                    // above.
                    mat.SetTexture("_MainTex", (Texture2D)asset);
                }
                else
                {
                    mat.SetTexture("_AlphaTex", (Texture2D)asset);
                }

                img.material = mat;
            }
        }
    }
}
