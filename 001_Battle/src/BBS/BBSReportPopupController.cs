/*
 * Runs a popup for reporting a board post. SetData places a copy of the reported post in the list
 * area, and Start picks the first report category as the default and wires the buttons, the back
 * button and the detail input. The input is cleaned as the user types; when editing ends, a
 * display copy is shown in which link tokens are replaced by a label. The category is chosen from
 * a drum-roll picker that writes focusIndex, categoryID and categoryName. Report sends those
 * values with the detail text, then closes through DestroyEvent, which sets destroyFlag so later
 * clicks are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using System;
using DG.Tweening;

namespace BBS
{
    public class BBSReportPopupController : MonoBehaviour
    {
        /// <summary>
        /// Parent and reply posts use separate prefabs, and the picker is built from the drum-roll
        /// prefab and one DramBasePrefab item per category.
        /// </summary>
        [SerializeField] GameObject PostParentBasePrefab;
        [SerializeField] GameObject PostReplyBasePrefab;
        [SerializeField] GameObject ReportDramRollPrefab;
        [SerializeField] GameObject DramBasePrefab;
        [SerializeField] GameObject ListArea;
        [SerializeField] Button ReportButton;
        [SerializeField] Button CloseButton;
        [SerializeField] Button CategoryButton;
        [SerializeField] InputField_Fix DetailInput;
        [SerializeField] OnEventWaitAnimator WaitAnim;
        [SerializeField] Text ViewDetailInputText;
        /// <summary>
        /// Set only by SetData; Report reads its id and reply_index, so SetData must run before the
        /// report button is used.
        /// </summary>
        BBSBaseData targetData;
        GameObject DramScrollObj;
        /// <summary>
        /// Position of the chosen category in ReportType enumeration order; SetDramRollFocus
        /// scrolls the picker to it when it reopens.
        /// </summary>
        int focusIndex;
        int categoryID;
        string categoryName;
        readonly Color WarningColor = Color.red;
        /// <summary>
        /// Becomes true once closing starts; Report and CreateCategoryDramScroll then return at
        /// once.
        /// </summary>
        bool destroyFlag;
        /// <summary>
        /// True for one frame after editing ends, so the watcher on the text component does not
        /// undo the switch to ViewDetailInputText that onEndEdit makes.
        /// </summary>
        bool endEdited;
        Color defaultColor;

        void Start()
        {
            // Started by name so that DestroyEvent can stop it by name.
            StartCoroutine("WaitStartAnim");

            // First throws on an empty ReportType, so at least one category must exist before the
            // popup starts.
            var target = Singleton<ChatDataBase>.Instance.ReportType.First();
            focusIndex = 0;
            categoryID = target.Key;
            categoryName = target.Value;
            // Child 2 of the category button holds its label; the picker updates the same child on
            // selection.
            CategoryButton.transform.GetChild(2).GetComponent<Text>().text = categoryName;

            defaultColor = DetailInput.placeholder.color;

            // Clicks made with two or more touches, or while Escape is held, are ignored; with no
            // Repeat, close is handled once only.
            CloseButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Subscribe(_ =>
                {
                    DestroyEvent();
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    return;
                });

            // First plus Repeat resubscribes after each click, so the button keeps working while
            // still passing every click through the filter.
            ReportButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat()
                .Subscribe(_ =>
                {
                    Report();
                    return;
                });

            CategoryButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Repeat()
                .Subscribe(_ => CreateCategoryDramScroll());

            // The back button also closes through DestroyEvent; the close and report paths remove
            // this entry with DeleteLastEvent.
            Singleton<BackButtonManager>.Instance.SetEvent(this, DestroyEvent);
            // Any change to the rendered text while editing brings the live text component back
            // and hides the display copy.
            DetailInput.textComponent
                .ObserveEveryValueChanged(a => a.text)
                .Where(_ => !endEdited)
                .Subscribe(_ =>
                {
                    DetailInput.textComponent.gameObject.SetActive(true);
                    ViewDetailInputText.gameObject.SetActive(false);
                    return;
                })
                .AddTo(gameObject);
            DetailInput.onValueChange.AddListener(_ =>
            {
                // Multi-byte characters are stripped on every change, so the text that gets sent
                // holds only what RemoveMultiByte keeps.
                DetailInput.text = InputField_Fix.RemoveMultiByte(DetailInput.text);
                DetailInput.textComponent.gameObject.SetActive(true);
                ViewDetailInputText.gameObject.SetActive(false);
                return;
            });
            DetailInput.onEndEdit.AddListener(_ =>
            {
                DetailInput.text = DetailInput.text.Trim();
                // The lazy match keeps two tokens on one line separate, each running from "@@bbs@"
                // to the nearest following "@@".
                string url_pattern = @"@@bbs@.*?@@";
                Regex regex = new Regex(url_pattern, RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(DetailInput.text);
                ViewDetailInputText.text = DetailInput.text;
                foreach (Match m in matches)
                {
                    if (m.Success)
                    {
                        // The index is searched in the display text, which earlier replacements
                        // may already have shifted.
                        var url_top_index = ViewDetailInputText.text.IndexOf(m.Value);
                        bool topFlag = false;
                        bool endFlag = false;
                        // Example: "abc@@bbs@1@@def" gives index 3; 'c' before and 'd' after are
                        // not newlines, so both flags are set and the label ends up on its own
                        // line between "abc" and "def".
                        if (url_top_index > 0)
                        {
                            topFlag = ViewDetailInputText.text[url_top_index - 1] != '\n';
                        }
                        if (ViewDetailInputText.text.Length > url_top_index + m.Value.Length)
                        {
                            endFlag = ViewDetailInputText.text[url_top_index + m.Value.Length] != '\n';
                        }
                        string text = (topFlag ? "\n" : string.Empty) + "【BBSリンク】" + (endFlag ? "\n" : string.Empty);
                        // Replace changes every copy of the token, so a later match of the same
                        // token finds no occurrence and changes nothing.
                        ViewDetailInputText.text = ViewDetailInputText.text.Replace(m.Value, text);
                    }
                }
                DetailInput.textComponent.gameObject.SetActive(false);
                ViewDetailInputText.gameObject.SetActive(true);
                endEdited = true;
                // endEdited goes back to false one frame later.
                StartCoroutine(EndEditWait());
                return;
            });
        }

        IEnumerator EndEditWait()
        {
            yield return 0;
            endEdited = false;
        }

        IEnumerator WaitStartAnim()
        {
            var time = WaitAnim.time;
            // Without a ScrollRect on the list area's parent, the list is left as is.
            var sr = ListArea.transform.parent.GetComponent<ScrollRect>();
            if (sr == null)
            {
                yield break;
            }

            sr.StopMovement();
            // The list is put at the top and vertical scrolling is disabled for the length of the
            // opening animation.
            sr.normalizedPosition = new Vector2(sr.normalizedPosition.x, 1f);

            sr.vertical = false;
            yield return new WaitForSeconds(time);
            sr.vertical = true;
        }

        void DestroyEvent()
        {
            StopCoroutine("WaitStartAnim");
            destroyFlag = true;
            // The back button is disabled until the animator's PopupFlag turns false, so no second
            // close can start during the exit animation.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            WaitAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                // ResetReplyBalloonButton runs only after the popup is destroyed.
                Destroy(gameObject);
                Singleton<BBSManager>.Instance.ResetReplyBalloonButton();
                return;
            });
        }


        /// <summary>
        /// The parent and reply controllers take different SetData arguments, so the same flag
        /// picks both the prefab and the call.
        /// </summary>
        public void SetData(BBSBaseData target, bool isParent)
        {
            targetData = target;
            GameObject obj = null;
            if (isParent)
            {
                obj = Instantiate(PostParentBasePrefab);
            }
            else
            {
                obj = Instantiate(PostReplyBasePrefab);
            }
            obj.transform.SetParent(ListArea.transform);
            RectTransform rt = obj.GetComponent<RectTransform>();
            rt.localPosition = Vector3.zero;
            rt.localScale = Vector3.one;
            if (isParent)
            {
                obj.GetComponent<BBSReplyTargetController>().SetData(target, false);
            }
            else
            {
                obj.GetComponent<BBSReplyListBaseController>().SetData(target, false, false);
            }
        }

        void Report()
        {
            if (destroyFlag)
            {
                return;
            }
            // Text that was only whitespace is trimmed to empty when editing ends, so it is caught
            // here too; the placeholder turns red and nothing is sent.
            if (DetailInput.text == string.Empty)
            {
                DetailInput.placeholder.color = DetailInput.text == string.Empty ? WarningColor : defaultColor;
                return;
            }
            // DestroyEvent does not remove the back-button entry, so it is removed here before
            // closing.
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();
            var data = BBSBaseData.GetReportData(targetData.id, categoryID, DetailInput.text, targetData.reply_index);
            Singleton<BBSTransmissionManager>.Instance.Transmission(TransmissionType.Report, data);
            DestroyEvent();
        }

        void CreateCategoryDramScroll()
        {
            if (destroyFlag)
            {
                return;
            }
            // A new tap replaces any open picker, so at most one exists.
            if (DramScrollObj != null)
            {
                Destroy(DramScrollObj);
            }
            DramScrollObj = Instantiate(ReportDramRollPrefab);
            DramScrollObj.transform.SetParent(gameObject.transform.GetChild(0));
            Singleton<GameUIManager>.Instance.InitRectTransform(DramScrollObj, Vector3.one);
            var controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            controller.Init(20, 0.175f);
            var list = new List<KeyValuePair<int, string>>();
            foreach (var item in Singleton<ChatDataBase>.Instance.ReportType)
            {
                list.Add(item);
            }
            for (int i = 0; i < list.Count; i++)
            {
                var contentObj = Instantiate(DramBasePrefab);
                contentObj.transform.SetParent(controller.Content.transform);
                var rt = contentObj.GetComponent<RectTransform>();
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.localRotation = Quaternion.identity;
                rt.sizeDelta = Vector2.zero;
                controller.ContentsList.Add(contentObj);
                var limitClick = contentObj.GetComponent<LimitingDistanceClick>();
                var text = contentObj.transform.GetChild(0).GetComponent<Text>();
                // The loop values are copied so each click closure keeps its own index, ID and
                // item.
                int index = i;
                int typeID = list[i].Key;
                text.text = list[i].Value;
                limitClick.OnClick.AddListener(() =>
                {
                    // Tapping the item nearest the picker's selection point chooses it and closes
                    // the picker; tapping any other item only scrolls it toward that point.
                    GameObject nearObj = controller.GetNearObject();
                    if (nearObj == contentObj)
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                        focusIndex = index;
                        categoryID = typeID;
                        categoryName = text.text;
                        Destroy(DramScrollObj);
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        CategoryButton.transform.GetChild(2).GetComponent<Text>().text = text.text;
                    }
                    else
                    {
                        Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SELECT]);
                        controller.MoveTargetObject(contentObj);
                        return;
                    }
                    return;
                });
            }
            // With a single item there is nothing to scroll to.
            if (controller.ContentsList.Count > 1)
            {
                StartCoroutine("SetDramRollFocus");
            }
        }

        IEnumerator SetDramRollFocus()
        {
            var controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            // Index 0 is already at the top, so the picker is left unchanged.
            if (focusIndex > 0)
            {
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
                controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = false;
                foreach (GameObject item in controller.ContentsList)
                {
                    item.transform.GetChild(0).GetComponent<Text>().enabled = false;
                }
                // Item positions are read one frame later; until then the labels, the scrollbar
                // graphic and input are switched off so the jump is not seen.
                yield return 0;
                // Example: items at y 0, -40 and -80 with focusIndex 2 give length -80, so the
                // content rises by 80 and item 2 takes the place of item 0.
                float length = controller.ContentsList[focusIndex].GetComponent<RectTransform>().localPosition.y - controller.ContentsList[0].GetComponent<RectTransform>().localPosition.y;
                RectTransform rt = controller.Content.GetComponent<RectTransform>();
                rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y - length, rt.localPosition.z);
                foreach (GameObject item in controller.ContentsList)
                {
                    item.transform.GetChild(0).GetComponent<Text>().enabled = true;
                }
                controller.MyScrollRect.verticalScrollbar.targetGraphic.enabled = true;
                Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
            }
        }

        /// <summary>
        /// The content is shifted each frame by a fixed step until it reaches or passes nextY, or
        /// until max_count frames have passed, and is then snapped exactly to nextY.
        /// </summary>
        IEnumerator MoveContent(GameObject nearObj, GameObject targetObj)
        {
            var controller = DramScrollObj.GetComponent<ScrollDramRollController>();
            float length = nearObj.GetComponent<RectTransform>().localPosition.y - targetObj.GetComponent<RectTransform>().localPosition.y;
            RectTransform controllerRt = controller.Content.GetComponent<RectTransform>();
            bool isAdd = length > 0 ? true : false;
            float nowY = controllerRt.localPosition.y;
            float nextY = controllerRt.localPosition.y + length;
            // The step has the sign of length and scales with DramScrollSpeed, divided by
            // ReturnTime and the target frame rate.
            float dis = length * Singleton<BBSManager>.Instance.DramScrollSpeed / controller.ReturnTime / Application.targetFrameRate;
            if (nowY != nextY)
            {
                int time_count = 0;
                // Example: length 100 with ReturnTime 10 gives a limit of 10 frames, so the loop
                // ends even if the steps never reach nextY.
                int max_count = (int)(Mathf.Abs(length) / controller.ReturnTime);
                while (true)
                {
                    controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, controllerRt.localPosition.y + dis, controllerRt.localPosition.z);
                    if ((isAdd && controllerRt.localPosition.y >= nextY) || (!isAdd && controllerRt.localPosition.y <= nextY))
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
                controllerRt.localPosition = new Vector3(controllerRt.localPosition.x, nextY, controllerRt.localPosition.z);
            }
        }
    }
}
