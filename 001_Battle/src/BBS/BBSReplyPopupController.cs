/*
 * Provides the form for posting a reply to one board post; the creator passes that post in through
 * SetTargetData. Start saves the placeholder defaults, wires the buttons and inputs, and registers
 * DestroyEvent with BackButtonManager. Closing by button, back button or posting waits for the
 * close animation and then destroys the popup. After each edit ends, the body appears in a
 * separate preview Text with link markers replaced by a label; any later text change switches back
 * to the raw input. Posting sends the body and optional URL through BBSTransmissionManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;
using System.Text.RegularExpressions;

namespace BBS
{
    public class BBSReplyPopupController : MonoBehaviour
    {

        [SerializeField]
        private GameObject MoivieLabelObject = null;
        [SerializeField]
        private Button PostButton = null;
        [SerializeField]
        private Button CloseButton = null;
        [SerializeField]
        private InputField_Fix DetailInput = null;
        [SerializeField]
        private InputField_Fix UrlInput = null;
        [SerializeField]
        private OnEventWaitAnimator WaitAnim = null;
        [SerializeField]
        private Text ViewDetailInputText = null;
        private BBSBaseData targetData = null;
        /// <summary>
        /// Taken from the body placeholder, but also used to restore the URL placeholder after an
        /// error.
        /// </summary>
        private Color defaultColor;
        private string defaultText;
        /// <summary>
        /// Set for one frame after an edit ends, so the text watcher does not treat the trim or the
        /// preview swap as new typing and hide the preview at once.
        /// </summary>
        private bool endEdited = false;
        private Color WarningColor = Color.red;
        string errorText = "そのURLは無効です";
        // Use this for initialization
        void Start()
        {
            defaultColor = DetailInput.placeholder.color;
            defaultText = UrlInput.placeholder.GetComponent<Text>().text;

            SetButtonEvent();
            SetInputFieldEvent();
            // The URL field and its label are hidden unless BBSManager's ActiveOpenrec flag is on.
            if (!Singleton<BBSManager>.Instance.ActiveOpenrec)
            {
                MoivieLabelObject.SetActive(false);
                UrlInput.gameObject.SetActive(false);
            }
        }

        private void DestroyEvent()
        {
            // The back button is disabled while the close animation plays. Once the animator bool
            // PopupFlag turns false, it is enabled again and the popup destroyed.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            WaitAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// ボタンイベント
        /// </summary>
        private void SetButtonEvent()
        {
            // Close uses First without Repeat, so it fires once; it also removes the back-button
            // event registered below.
            ObservableExtensions.Subscribe(
                CloseButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First(),
                _ =>
                {
                    DestroyEvent();
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                });

            // Post repeats, so a failed empty-body attempt can be retried.
            ObservableExtensions.Subscribe(
                PostButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat(),
                _ =>
                {
                    Reply();
                });

            // Makes the back button close this popup through DestroyEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, DestroyEvent, null);
        }

        /// <summary>
        /// InputFieldのイベントのセット
        /// </summary>
        private void SetInputFieldEvent()
        {
            // Polled every frame. Any change to the shown text, outside the frame after an edit
            // ends, switches from the preview back to the editable text.
            DetailInput.textComponent.ObserveEveryValueChanged(a => a.text)
                .Where(_ => !endEdited)
                .Subscribe(
                _ =>
                {
                    DetailInput.textComponent.gameObject.SetActive(true);
                    ViewDetailInputText.gameObject.SetActive(false);
                }).AddTo(gameObject);

            DetailInput.onValueChange.AddListener((_) =>
            {
                // Multibyte characters are stripped from the body on every change.
                DetailInput.text = InputField_Fix.RemoveMultiByte(DetailInput.text);
                DetailInput.textComponent.gameObject.SetActive(true);
                ViewDetailInputText.gameObject.SetActive(false);
            });
            DetailInput.onEndEdit.AddListener((_) =>
            {
                DetailInput.text = DetailInput.text.Trim();

                // Lazily matches each marker from "@@bbs@" up to the next "@@", ignoring case.
                // Example: "abc@@bbs@x@@def" shows as "abc", the label and "def" on separate
                // lines.
                string pattern = @"@@bbs@.*?@@";
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                MatchCollection mc = regex.Matches(DetailInput.text);

                ViewDetailInputText.text = DetailInput.text;

                foreach (Match m in mc)
                {
                    if (m.Success)
                    {
                        int mIndex = ViewDetailInputText.text.IndexOf(m.Value);
                        bool addFrontReturnFlag = false;
                        bool addRearReturnFlag = false;
                        if (mIndex > 0)
                        {
                            // A newline is added before the label unless the marker starts the
                            // text or follows a newline; the check after it works the same way.
                            addFrontReturnFlag = !(ViewDetailInputText.text[mIndex - 1] == '\n');
                        }
                        if (ViewDetailInputText.text.Length > mIndex + m.Value.Length)
                        {
                            addRearReturnFlag = !(ViewDetailInputText.text[mIndex + m.Value.Length] == '\n');
                        }

                        string convertString =
                            (addFrontReturnFlag ? "\n" : string.Empty) +
                            "【BBSリンク】" +
                            (addRearReturnFlag ? "\n" : string.Empty);

                        // Replace changes every copy of this marker text at once.
                        ViewDetailInputText.text = ViewDetailInputText.text.Replace(m.Value, convertString);
                    }
                }

                DetailInput.textComponent.gameObject.SetActive(false);
                ViewDetailInputText.gameObject.SetActive(true);

                endEdited = true;
                StartCoroutine(EndEditWait());
            });
            UrlInput.onEndEdit.AddListener((a) =>
            {
                string urlHeader = "https://www.openrec.tv/";
                UrlInput.text = UrlInput.text.Trim();
                // A non-empty URL that does not start with the fixed prefix is cleared, and the
                // placeholder shows the error text in red. An empty URL is accepted and restores
                // the defaults.
                if (UrlInput.text.IndexOf(urlHeader) != 0 && UrlInput.text != string.Empty)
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


            UrlInput.onValidateInput += (string input, int charIndex, char addedChar) =>
            {
                // Each typed URL character first has surrogates removed, then is swapped through
                // BBSManager's ConvData table if it is listed there.
                addedChar = InputField_Fix.SurrogateRemove(addedChar);
                addedChar = Singleton<BBSManager>.Instance.BBSData.ConvData.ContainsKey(addedChar) ? Singleton<BBSManager>.Instance.BBSData.ConvData[addedChar] : addedChar;
                return addedChar;
            };
        }

        private IEnumerator EndEditWait()
        {
            // Clears endEdited after one frame, so later edits reach the text watcher again.
            yield return 0;
            endEdited = false;
        }

        /// <summary>
        /// 紐付くBBS投稿データを取得
        /// </summary>
        /// <param name="target"></param>
        public void SetTargetData(BBSBaseData target)
        {
            targetData = target;
        }

        /// <summary>
        /// リプライ投稿
        /// </summary>
        private void Reply()
        {
            // An empty body only turns the placeholder red and keeps the popup open.
            if (DetailInput.text == string.Empty)
            {
                DetailInput.placeholder.color = (DetailInput.text == string.Empty) ? WarningColor : defaultColor;
                return;
            }

            // The back-button event is removed first because the popup closes after posting.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            BBSBaseData tmpData = BBSBaseData.GetReplyData(targetData.id, targetData.content_id, targetData.content_category, "reply", DetailInput.text, UrlInput.text);

            Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.Reply, tmpData);

            // Disabling the button blocks a second post while the close animation runs.
            PostButton.interactable = false;

            DestroyEvent();
        }

    }
}
