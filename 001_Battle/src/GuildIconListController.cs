/*
 * Builds the guild icon list from cached master data, marking the equipped icon and the unlocked
 * icons. Data carries the guild's owned icons, the equipped id and the isMaster flag. Tapping an
 * icon opens a GuildIconPopupController. Only a master viewing an unlocked icon that is not yet
 * selected gets a change button, which reports the new id through IconChangeCallback and closes
 * both the popup and the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GuildIconListController : BaseIconListController<GuildIconListController.Data, GuildIconItem.Request>
{
    public new class Data : BaseIconListController<Data, GuildIconItem.Request>.BaseData
    {
        public Dictionary<int, GuildIconData> userGuildIconList;
        public int equipIconId;
        public bool isMaster = false;
        public Data(Dictionary<int, GuildIconData> userGuildIconList, int equipIconId, bool isMaster = false) { this.userGuildIconList = userGuildIconList; this.equipIconId = equipIconId; this.isMaster = isMaster; }
    }

    public UnityAction<int> IconChangeCallback;
    public GameObject EquipPopup;

    private IconPopup iconPopup;

    /// <summary>
    /// Icon paths pad the id to four digits, so id 7 becomes ig0007_tex. With a null
    /// userGuildIconList, every icon counts as locked.
    /// </summary>
    public override List<GuildIconItem.Request> ConvertToIconData()
    {
        var iconList = new List<GuildIconItem.Request>();
        foreach (var item in CacheManager.GuildIconsMasterData)
        {
            var req = new GuildIconItem.Request();
            req.url = string.Format("/Image/icon/GuildIcon/ig{0:D4}_tex", item.Value.id);
            req.icon_id = item.Value.id;
            req.isSelect = data.equipIconId == item.Value.id;
            req.isUnlock = data.userGuildIconList != null ? data.userGuildIconList.ContainsKey(item.Value.id) : false;
            req.TapCallback = openSelectPopup;
            req.isActive = true;

            // Icons whose master unlock is -1 are listed only when the guild already owns them.
            if (item.Value.unlock == -1 && !req.isUnlock)
            {
                continue;
            }
            iconList.Add(req);
        }

        // Sorts by ascending priority, so priorities 3 and 10 put the priority-3 icon first.
        // Lookups use the icon id as a string key.
        iconList.Sort((x, y) =>
        {
            return CacheManager.GuildIconsMasterData[x.icon_id.ToString()].priority - CacheManager.GuildIconsMasterData[y.icon_id.ToString()].priority;
        });

        return iconList;
    }

    private void openSelectPopup(GuildIconItem.Request data)
    {
        var popup = Instantiate(EquipPopup);
        iconPopup = popup.GetComponent<GuildIconPopupController>();
        // The popup's back event sits on top of the stack, which is why the close paths call
        // DeleteLastEvent after it.
        BackButtonManager.Instance.SetEvent(this, closeSelectPopup);
        // True when the icon is already selected, is locked, or the viewer is not master. Then the
        // popup shows only an OK button that closes it; otherwise it offers change and cancel.
        var isEquipable = data.isSelect || !data.isUnlock || !this.data.isMaster; // 装備不可フラグ
        var popupModel = new GuildIconPopupModel();

        var positifeEvent = isEquipable ?
            new UnityAction(() =>
            {
                closeSelectPopup();
                BackButtonManager.Instance.DeleteLastEvent();
            }) :
            new UnityAction(() =>
            {
                selectIcon(data);
            });
        var neagateEvent = isEquipable ? null : new UnityAction(() =>
        {
            closeSelectPopup();
            BackButtonManager.Instance.DeleteLastEvent();
        });
        var title = CacheManager.GuildIconsMasterData[data.icon_id.ToString()].name;
        // Unlocked icons show the master comment, locked ones show how to unlock them.
        var detail = data.isUnlock ? CacheManager.GuildIconsMasterData[data.icon_id.ToString()].comment : CacheManager.GuildIconsMasterData[data.icon_id.ToString()].unlock_comment;
        var path = data.url;
        var positive = isEquipable ? "OK" : "変更";
        var negate = "キャンセル";

        popupModel.Set(title, detail, path, positive, negate, positifeEvent, neagateEvent);
        popupModel.isUnlock = data.isUnlock;
        iconPopup.Set(popupModel);

        // 位置調整
        popup.transform.SetParent(FooderController.Instance.transform.root);
        popup.transform.SetAsLastSibling();
        var rt = popup.transform as RectTransform;
        rt.sizeDelta = Vector2.zero;
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Does nothing when no popup is open. The back button stays disabled until the close animation
    /// ends, and iconPopup is cleared so a repeat call is a no-op.
    /// </summary>
    private void closeSelectPopup()
    {
        if (iconPopup != null)
        {
            BackButtonManager.Instance.SetEneble(false);
            iconPopup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
            {
                Destroy(iconPopup.gameObject);
                iconPopup = null;
                BackButtonManager.Instance.SetEneble(true);
            });
        }
    }

    /// <summary>
    /// Removes two back-button events, the first being the popup's from openSelectPopup. It then
    /// closes the popup and, through close, the list.
    /// </summary>
    private void selectIcon(GuildIconItem.Request data)
    {
        // 枠を更新
        if (IconChangeCallback != null)
        {
            IconChangeCallback(data.icon_id);
        }
        BackButtonManager.Instance.DeleteLastEvent();
        BackButtonManager.Instance.DeleteLastEvent();
        closeSelectPopup();
        //一覧を閉じる
        close();
    }
}
