/*
 * Builds and runs a popup for editing a group's settings: an open toggle, an approval toggle, up
 * to three tags and an introduction text. Init stores the group data, then wires the close and
 * back buttons, the change and cancel buttons and the toggles, builds the tag list and fills the
 * introduction. Tag toggles report changes back through CountTag, which keeps the shared tagCount
 * and locks unchecked tags once three are on. The change button sends the chosen settings to the
 * chat manager's group controller. Every exit path plays the popup's close animation and then
 * destroys the popup object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GroupSettingPopup : MonoBehaviourCustom
{
    [SerializeField]
    Button changeButton = null;
    [SerializeField]
    Button cancelButton = null;
    [SerializeField]
    Button CloseButton = null;

    [SerializeField]
    Toggle openTgl = null;
    [SerializeField]
    Animator openAnim = null;
    [SerializeField]
    Toggle approveTgl = null;
    [SerializeField]
    Animator approveAnim = null;
    [SerializeField]
    GameObject approveBlackPanel = null;

    [SerializeField]
    GameObject tagParent = null;
    [SerializeField]
    GameObject tagPre = null;
    /// <summary>
    /// Tag controllers keyed by tag id string; MakeTag refuses duplicate keys, so each id gets one
    /// toggle.
    /// </summary>
    Dictionary<string, GroupTagController> tagObjDic = new Dictionary<string, GroupTagController>();

    [SerializeField]
    InputField_Fix IntroductionText = null;

    [SerializeField]
    Animator anim = null;

    IDisposable changeButtonDis = null;
    IDisposable cancelButtonDis = null;
    IDisposable backButtonDis = null;
    IDisposable openDis = null;
    IDisposable appDis = null;

    /// <summary>
    /// Number of tags currently on; kept in step by CountTag and used to lock the list at three.
    /// </summary>
    int tagCount = 0;

    GroupDetailInfoData data = null;
    
    /// <summary>
    /// endAction is run by the change button right after the close animation starts, not after the
    /// popup is destroyed.
    /// </summary>
    public void Init(GroupDetailInfoData _data, Action endAction)
    {
        this.data = _data;

        CtrlCloseButton();
        ctrlButton(endAction);
        CtrlToggle();
        MakeTagList();
        
        IntroductionText.text = this.data.introduction;
    }

    void SetInitData()
    {

    }

    void CtrlToggle()
    {
        // Disposing the earlier subscription first means calling Init again does not stack a
        // second handler on the same toggle.
        if (openDis != null)
        {
            openDis.Dispose();
        }
        openDis = null;
        openDis = this.openTgl.OnValueChangedAsObservable()
                .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                .Subscribe(_ =>
                {
                    this.openAnim.SetBool("SwitchFlag", this.openTgl.isOn);
                    // Turning the open toggle off also forces approval off, shows the black panel
                    // over it and makes it non-interactive, so approval can only be on while the
                    // group is open.
                    if (!this.openTgl.isOn)
                    {
                        this.approveTgl.isOn = false;
                        this.approveAnim.SetBool("SwitchFlag", false);
                        this.approveBlackPanel.SetActive(true);
                    }
                    else
                    {
                        this.approveBlackPanel.SetActive(false);
                    }
                    this.approveTgl.interactable = this.openTgl.isOn;
                })
                .AddTo(this);

        if (appDis != null)
        {
            appDis.Dispose();
        }
        appDis = null;
        appDis = this.approveTgl.OnValueChangedAsObservable()
                .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                .Subscribe(_ =>
                {
                    this.approveAnim.SetBool("SwitchFlag", this.approveTgl.isOn);
                })
                .AddTo(this);

        // Setting isOn here can raise the handlers above when the value changes, subject to the
        // IsButtonPushOk filter; the panel is then set again below to match the loaded open state.
        this.openTgl.isOn = this.data.IsReleaseRoom;
        this.approveTgl.isOn = this.data.IsApprove;

        if (!this.openTgl.isOn)
        {
            this.approveBlackPanel.SetActive(true);
        }
        else
        {
            this.approveBlackPanel.SetActive(false);
        }
    }

    void MakeTagList()
    {
        // One tag object is made for every known tag, so tags the group has not chosen still
        // appear, switched off.
        foreach (var tagId in GroupTagData.data.Keys)
        {
            this.MakeTag(tagId);
        }
        // Ids in the group's tags with no matching tag object are skipped.
        foreach (var tagId in this.data.tags)
        {
            if (!this.tagObjDic.ContainsKey(tagId.ToString()))
            {
                continue;
            }

            // Sound flags are still off here, so SetFlg neither plays a sound nor calls CountTag;
            // enabling them first would count each loaded tag twice.
            this.tagObjDic[tagId.ToString()].SetFlg(true);
        }

        foreach (var tagId in this.tagObjDic.Keys)
        {
            this.tagObjDic[tagId.ToString()].SetSoundFlg(true);
        }

        // The count is taken straight from the group's tag list, after all loaded tags have been
        // marked.
        this.tagCount = this.data.tags.Count;
        if (this.tagCount >= 3)
        {
            foreach (var obj in this.tagObjDic.Values)
            {
                // SetOnOff only changes unchecked tags, so the chosen ones stay switchable and can
                // still be removed.
                obj.SetOnOff(false);
            }
        }
    }

    void MakeTag(string id)
    {
        if (this.tagObjDic.ContainsKey(id))
        {
            return;
        }

        var tagObj = GameObject.Instantiate(this.tagPre);
        tagObj.transform.SetParent(this.tagParent.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(tagObj);

        var ctrl = tagObj.GetComponent<GroupTagController>();
        ctrl.Init(id, CountTag);

        this.tagObjDic.Add(id, ctrl);
    }

    /// <summary>
    /// Callback given to every tag; isOn is true when a tag was switched on. Example: count 2 and a
    /// tag switched on gives 3 and locks the unchecked tags; count 3 and one switched off unlocks
    /// all tags and leaves 2.
    /// </summary>
    void CountTag(bool isOn)
    {
        //3つを満たしているのに1つ外した場合以外は
        //タグのONOFF状態は変更しない
        if (tagCount == 3 && !isOn)
        {
            foreach (var obj in this.tagObjDic.Values)
            {
                obj.SetOnOff(true);
            }
        }

        tagCount += isOn ? 1 : -1;

        // Clamps at zero so extra off reports cannot drive the count negative.
        if (tagCount < 0)
        {
            tagCount = 0;
        }
        else if (tagCount >= 3)
        {
            foreach (var obj in this.tagObjDic.Values)
            {
                obj.SetOnOff(false);
            }
        }
    }

    void ctrlButton(Action endAction)
    {
        if (changeButtonDis != null)
        {
            changeButtonDis.Dispose();
        }

        changeButtonDis = null;
        changeButtonDis = changeButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                // Only tags whose GetFlg is true are sent, each id converted with ToInt32.
                var tagList = new List<int>();
                foreach (var tagId in this.tagObjDic.Keys)
                {
                    if (this.tagObjDic[tagId].GetFlg())
                    {
                        tagList.Add(tagId.ToInt32());
                    }
                }

                Singleton<GameChatManager>.Instance.ctrlGroup.ChangeSetting(data.id.ToString(), openTgl.isOn,
                                                                            approveTgl.isOn, tagList, 
                                                                            IntroductionText.text);

                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, ()=>
                {
                    GameObject.Destroy(this.gameObject);
                });

                endAction();
            })
            .AddTo(this);

        if (cancelButtonDis != null)
        {
            cancelButtonDis.Dispose();
        }

        cancelButtonDis = null;
        // Cancel closes the popup without sending any setting.
        cancelButtonDis = cancelButton.OnClickAsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .Subscribe(_ =>
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                {
                    GameObject.Destroy(this.gameObject);
                });
            })
            .AddTo(this);
    }

    void CtrlCloseButton()
    {
        // Unlike the change and cancel buttons, the close button has no IsButtonPushOk filter and
        // keeps no disposable.
        CloseButton.OnClickAsObservable()
            .Subscribe(_ =>
            {
                Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
                {
                    GameObject.Destroy(this.gameObject);
                });
            })
            .AddTo(this);

        // The device back button is routed through BackButtonManager to the same animated close.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
            {
                GameObject.Destroy(this.gameObject);
            });
        });
    }
}
