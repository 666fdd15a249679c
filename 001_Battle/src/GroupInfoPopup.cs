/*
 * Shows a popup with one group's details from a GroupDetailInfoData: name, master, public and
 * approval settings, member counts, introduction, up to three tags and a status icon. Init stores
 * the data, then CtrlButton wires the buttons and SetText and SetTags fill the view. The settings
 * button works only when the current user is the group's master, and it opens a GroupSettingPopup
 * that can close this popup through a callback. The close button and the back button both play the
 * close animation and then destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Linq;

public class GroupInfoPopup : MonoBehaviourCustom {

    /* ウインドウ */
    [SerializeField]
    Image windowImg;
    /* ステータスアイコン */
    [SerializeField]
    Image statusIcon;
    /* グループ名 */
    [SerializeField]
    Text groupNameText;
    /* 作成者表示 */
    [SerializeField]
    Text masterLabel;
    /* 作成者名 */
    [SerializeField]
    Text masterNameText;
    /* 公開・非公開 */
    [SerializeField]
    Text releaseText;
    /* 承認モード */
    [SerializeField]
    Text approveText;
    /* 現在参加人数 */
    [SerializeField]
    Text userNumText;
    /* 最大人数 */
    [SerializeField]
    Text maxUserText;
    /* グループ紹介文 */
    [SerializeField]
    Text introductionText;
    /* タグ情報 */
    [SerializeField]
    GameObject[] tags;
    /* グループ設定ボタン */
    [SerializeField]
    GameObject masterButtonObj;
    [SerializeField]
    Button settingButton;
    [SerializeField]
    Button closeButton;
    /* アニメーター */
    [SerializeField]
    Animator anim;
    /* グループ設定ポップアップ */
    [SerializeField]
    GameObject settingPre;





    /// <summary>
    /// Shared by every method below, so Init must set it before they run.
    /// </summary>
    GroupDetailInfoData data;
    public void Init(GroupDetailInfoData _data) {
        data = _data;
        CtrlButton();
        SetText();
        SetTags();
        statusIcon.sprite = Singleton<ChatUIObject>.Instance.GetGroupStatusIcon(data.power);

        //公式コミュニティ表示
        if (data.IsOfficial) {
            masterLabel.text = "公式";
            windowImg.color = new Color32(140, 195, 210, 255);
        }
    }

    void SetText() {
        groupNameText.text = data.groupName;
        // With no name in the data, the name is read from the member list of the cached group
        // info; if the group or its master member is not cached, the text stays empty.
        if (string.IsNullOrEmpty(data.masterName)) {
            masterNameText.text = string.Empty;
            if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(data.id)) {
                string masterId = Singleton<ChatDataBase>.Instance.GroupInfoDic[data.id].GetMasterId();
                if (Singleton<ChatDataBase>.Instance.GroupInfoDic[data.id].member.ContainsKey(masterId)) {
                    GroupMenberData menberData = Singleton<ChatDataBase>.Instance.GroupInfoDic[data.id].member[masterId];
                    masterNameText.text = menberData.userName;
                }
            }
        } else {
            masterNameText.text = data.masterName;
        }
        releaseText.text = (data.IsReleaseRoom) ? "公開" : "非公開";
        approveText.text = (data.IsApprove) ? "あり" : "なし";
        userNumText.text = data.userNum.ToString();
        maxUserText.text = data.userMax.ToString();
        introductionText.text = data.introduction;

    }
    void SetTags() {
        // Only indices 0 to 2 can be shown: with 5 tags, slots 0 to 2 are filled, slot 3 is hidden
        // and the loop stops, so slot 4 is never touched.
        for (int i = 0; i < data.tags.Count; i++) {
            if (i > 2) {
                tags[i].SetActive(false);
                break;
            }
            // A tag is shown only when its string form is a key in GroupTagData.data; unknown tags
            // leave their slot hidden.
            if (GroupTagData.data.ContainsKey(data.tags[i].ToString())) {
                tags[i].SetActive(true);
                tags[i].GetComponent<GroupTagController>().SetTagValue(data.tags[i].ToString());
            } else {
                tags[i].SetActive(false);
            }
        }
    }

    void CtrlButton() {

        //自分が所属しているかどうかで設定可否が変る
        if (Singleton<ChatDataBase>.Instance.GroupDic.ContainsKey(data.id)) {
            masterButtonObj.SetActive(true);
        } else {
            masterButtonObj.SetActive(false);
        }
        // Disabled by default; only the group master gets an enabled, subscribed button.
        settingButton.interactable = false;
        if (Singleton<ChatDataBase>.Instance.GroupInfoDic.ContainsKey(data.id)) {
            string masterId = Singleton<ChatDataBase>.Instance.GroupInfoDic[data.id].GetMasterId();
            if (masterId == Singleton<UserDataController>.Instance.Id.ToString()) {
                settingButton.interactable = true;
                // Clicks pass only while IsButtonPushOk allows them, and AddTo ends the
                // subscription with this object.
                settingButton.OnClickAsObservable().Where((_) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe((_) => {
                    MakeSettingPopup();
                }).AddTo(this);
            }
        }


        /* 閉じる */
        closeButton.OnClickAsObservable().Where((_) => Singleton<GameUIManager>.Instance.IsButtonPushOk()).Subscribe((_) => {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                Destroy(this.gameObject);
            });
        }).AddTo(this);
        /* バックボタン */
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                Destroy(this.gameObject);
            });
        });
    }


    void MakeSettingPopup() {
        GameObject obj = Instantiate(settingPre);
        // The settings popup is parented to the main canvas, not to this popup.
        obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(obj);
        GroupSettingPopup pop = obj.GetComponent<GroupSettingPopup>();
        // The callback lets the settings popup close this info popup after the info popup's own
        // close animation.
        pop.Init(data, () => {
            Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () => {
                Destroy(this.gameObject);
            });
        });
    }
}
