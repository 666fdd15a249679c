/*
 * Builds a popup that shows one guild member's clear status for every dimension quest. Init walks
 * each dimension key in the guild raid data and spawns one icon per master quest under the normal,
 * hard or extra parent, chosen by hard_flag. It records the member's status per quest id,
 * defaulting to 0. A second pass reads those statuses and turns on each icon's clear or complete
 * marker through an icon map keyed by quest id. Closing by the cancel button or the back button
 * disables the back button while the close animation plays, then destroys the popup and enables
 * the back button again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuildMemberDimensionStatusPopupController : MonoBehaviour{
    public Button CancelBtn;
    public RawImage DimensionImage;
    public GameObject NormalParent;
    public GameObject HardParent;
    public GameObject ExtraParent;
    public GameObject GuildRaidIconPre;
    public OnEventWaitAnimator CloseAnim;
    public GameObject ExtraObj;
    /// <summary>
    /// data.dimension_quest_data is indexed first by dimension id, then by quest id. Each call
    /// instantiates a fresh set of icons and subscribes again.
    /// </summary>
    public void Init(GuildMemberData data) {
        var normal_data_list = new Dictionary<int, Dictionary<int, int>>();
        var hard_data_list = new Dictionary<int, Dictionary<int, int>>();
        var extra_data_list = new Dictionary<int, Dictionary<int, int>>();
        // Icons are keyed by quest id across all dimensions. Add throws on a repeated id, so quest
        // ids must be unique over every dimension, not just within one.
        var temp_list_dic = new Dictionary<int, GameObject>();
        // Set when any quest in any dimension has hard_flag 2; it decides whether the extra
        // section stays visible.
        var is_extra = false;
        foreach (var dimension_id in Singleton<GameDataManager>.Instance.guildRaidData.dimensionData.Keys) {
            // Runs once per dimension key, and each time loads that dimension's top image into the
            // same RawImage.
            DimensionImage.GetComponent<UIAssetLoadController>().LoadWithAlpha("/GuildRaid/Image/gr" + dimension_id.Complete(4) + "_top_c_tex", "/GuildRaid/Image/gr" + dimension_id.Complete(4) + "_top_a_tex");
            var normal_dic = new Dictionary<int, int>();
            var hard_dic = new Dictionary<int, int>();
            var extra_dic = new Dictionary<int, int>();
            // The quest master is looked up with the dimension id converted to a string key.
            foreach (var quest_data_dic in CacheManager.DimensionQuestMasterData[dimension_id.ToString()]) {
                // hard_flag 0 goes to the normal parent, 1 to hard and 2 to extra; any other value
                // spawns no icon and records no status.
                if (quest_data_dic.Value.hard_flag == 0) {
                    var temp_obj = GameObject.Instantiate(GuildRaidIconPre);
                    temp_obj.transform.SetParent(NormalParent.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(temp_obj);
                    temp_list_dic.Add(quest_data_dic.Value.id, temp_obj);
                    // A status is taken only when the member has a record for both the dimension
                    // and the quest; otherwise 0 is stored, which later leaves the icon without
                    // markers.
                    if (data.dimension_quest_data.ContainsKey(dimension_id) && data.dimension_quest_data[dimension_id].ContainsKey(quest_data_dic.Value.id))
                        normal_dic.Add(quest_data_dic.Value.id, data.dimension_quest_data[dimension_id][quest_data_dic.Value.id].status);
                    else
                        normal_dic.Add(quest_data_dic.Value.id, 0);
                } else if (quest_data_dic.Value.hard_flag == 1){
                    var temp_obj = GameObject.Instantiate(GuildRaidIconPre);
                    temp_obj.transform.SetParent(HardParent.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(temp_obj);
                    temp_list_dic.Add(quest_data_dic.Value.id, temp_obj);
                    if (data.dimension_quest_data.ContainsKey(dimension_id) && data.dimension_quest_data[dimension_id].ContainsKey(quest_data_dic.Value.id))
                        hard_dic.Add(quest_data_dic.Value.id, data.dimension_quest_data[dimension_id][quest_data_dic.Value.id].status);
                    else                    
                    hard_dic.Add(quest_data_dic.Value.id, 0);
                } else if(quest_data_dic.Value.hard_flag == 2) {
                    is_extra = true;
                    var temp_obj = GameObject.Instantiate(GuildRaidIconPre);
                    temp_obj.transform.SetParent(ExtraParent.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(temp_obj);
                    temp_list_dic.Add(quest_data_dic.Value.id, temp_obj);
                    if (data.dimension_quest_data.ContainsKey(dimension_id) && data.dimension_quest_data[dimension_id].ContainsKey(quest_data_dic.Value.id))
                        extra_dic.Add(quest_data_dic.Value.id, data.dimension_quest_data[dimension_id][quest_data_dic.Value.id].status);
                    else                    
                    extra_dic.Add(quest_data_dic.Value.id, 0);
                }
            }
            // All three per-dimension maps get an entry even when it is empty, so each dimension
            // id is added exactly once to each map.
            normal_data_list.Add(dimension_id, normal_dic);
            hard_data_list.Add(dimension_id, hard_dic);
            extra_data_list.Add(dimension_id, extra_dic);
        }
        if (!is_extra) {
            ExtraObj.SetActive(false);
        }
        // Status 1 shows the clear marker and 2 shows the complete marker; 0 and any other value
        // leave the icon blank. Example: normal quest 5 with status 2 looks up temp_list_dic[5]
        // and activates its CompleteIcon.
        foreach (var data_list in normal_data_list) {
            foreach (var miss_data_list in data_list.Value) {
                switch (miss_data_list.Value) {
                    case 0:
                    break;
                    case 1:
                        temp_list_dic[miss_data_list.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                    break;
                    case 2:
                        temp_list_dic[miss_data_list.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                    break;
                }
            }
        }
        // Same mapping for hard quests; their icons sit under HardParent but are found through the
        // shared temp_list_dic.
        foreach (var data_list in hard_data_list) {
            foreach (var miss_data_list in data_list.Value) {
                switch (miss_data_list.Value) {
                    case 0:
                    break;
                    case 1:
                        temp_list_dic[miss_data_list.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                    break;
                    case 2:
                        temp_list_dic[miss_data_list.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                    break;
                }
            }
        }
        foreach (var data_list in extra_data_list) {
            foreach (var miss_data_list in data_list.Value) {
                switch (miss_data_list.Value) {
                    case 0:
                    break;
                    case 1:
                        temp_list_dic[miss_data_list.Key].GetComponent<GuildMenberDimensionStatusIconController>().ClearIcon.SetActive(true);
                    break;
                    case 2:
                        temp_list_dic[miss_data_list.Key].GetComponent<GuildMenberDimensionStatusIconController>().CompleteIcon.SetActive(true);
                    break;
                }
            }
        }

        // Clicks are ignored while two or more touches are down or Escape is held. The handler
        // removes the last registered back-button event, then keeps the back button disabled until
        // the PopupFlag close animation ends. AddTo(this) ends the subscription when the popup is
        // destroyed.
        CancelBtn.OnClickAsObservable().Where(x => !(UnityEngine.Input.touchCount >= 2) && !UnityEngine.Input.GetKey(KeyCode.Escape))
                .Subscribe(_ => {
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                    Singleton<BackButtonManager>.Instance.SetEneble(false);
                    CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                    {
                        Destroy(gameObject);
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                    });
                }).AddTo(this);
        // The back-button route closes the same way as the cancel button, but without calling
        // DeleteLastEvent.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            CloseAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        });
    }

}
