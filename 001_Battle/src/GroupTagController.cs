/*
 * Drives one selectable tag in a tag list: it shows the tag's colour and name from GroupTagData
 * and tracks whether the tag is checked. User toggle changes update the checked flag, report to an
 * optional count callback and play a switch sound, but only after SetSoundFlg has turned the sound
 * flag on. SetFlg sets the state from code, and SetOnOff locks or unlocks the toggle while leaving
 * checked tags alone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class GroupTagController : MonoBehaviourCustom
{
    [SerializeField]
    Toggle tagToggle = null;
    [SerializeField]
    Image tagColor = null;
    [SerializeField]
    Text tagText = null;

    bool isCheckFlg = false;
    /// <summary>
    /// Off by default, so changes made while the list is being filled neither play a sound nor
    /// reach the count callback.
    /// </summary>
    bool isSoundFlg = false;
    Action<bool> countAction = null;
    

    public void Init(string id, Action<bool> _countAction = null)
    {
        this.countAction = _countAction;

        if (tagToggle != null)
        {
            // Starts unchecked and interactive; SetFlg applies the saved state later.
            tagToggle.isOn = false;
            tagToggle.interactable = true;
        }

        SetTagValue(id);

        if (this.tagToggle != null)
        {
            this.tagToggle.OnValueChangedAsObservable()
                .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
                .Where(_ => this.isSoundFlg)
                .Subscribe(_ =>
                {
                    this.isCheckFlg = this.tagToggle.isOn;

                    if (this.countAction != null)
                    {
                        this.countAction(this.tagToggle.isOn);
                    }

                    Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
                }).AddTo(this);
        }
    }

    public void SetTagValue(string id)
    {
        // An unknown id leaves the colour and text as they are.
        if (GroupTagData.data.ContainsKey(id))
        {
            this.tagColor.color = GroupTagData.data[id.ToString()].color;
            this.tagText.text = GroupTagData.data[id.ToString()].tagName;
        }
    }

    public void SetFlg(bool isCheck)
    {
        // The callback runs only once the sound flag is on, so initial loading does not change the
        // owner's count.
        if (this.countAction != null && this.isSoundFlg)
        {
            this.countAction(isCheck);
        }

        this.isCheckFlg = isCheck;

        if (this.tagToggle != null)
        {
            this.tagToggle.isOn = isCheck;
        }
        
    }

    public void SetSoundFlg(bool isFlg = true)
    {
        this.isSoundFlg = isFlg;
    }

    public bool GetFlg()
    {
        return this.isCheckFlg;
    }

    public void SetOnOff(bool isOn)
    {
        // Checked tags are never locked, so a user at the limit can still uncheck one.
        if (this.tagToggle != null && !this.isCheckFlg)
        {
            this.tagToggle.interactable = isOn;
        }
    }
}
