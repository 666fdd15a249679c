/*
 * Icon-list popup for player icons. ConvertToIconData turns the icon dictionary into requests,
 * marks the equipped one as selected and sorts them by master-data priority. Tapping a cell opens
 * a detail popup: for the player's own list and an icon not yet equipped it offers change and
 * cancel, otherwise only OK. Changing passes the icon id to IconChangeCallback and closes both the
 * detail popup and the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイコン一覧画面コントローラ
/// </summary>
public class IconListController : BaseIconListController<IconListController.Data, PlayerIconItem.Request> {
    public class Data : BaseIconListController<IconListController.Data, PlayerIconItem.Request>.BaseData
    {
        /// <summary>
        /// isMyList defaults to true, so lists built without it are treated as the player's own.
        /// </summary>
        public Data(Dictionary<int, UserIconData> userIconList, int equipIconId, bool isMyList = true)
        {
            this.userIconList = userIconList;
            this.equipIconId = equipIconId;
            this.isMyList = isMyList;
        }
        public Dictionary<int, UserIconData> userIconList;
        public int equipIconId;
        public bool isMyList;
    }

    // イベント
    /// <summary>変更ボタンタップ時にIDを渡す</summary>
    public UnityEngine.Events.UnityAction<int> IconChangeCallback;

    /// <summary>表示するアイコンポップアップ</summary>
    public GameObject EquipPopup;

    /// <summary>アイコンポップアップのコントローラ</summary>
    IconPopup iconPopup;


    /// <summary>
    /// UserIconやMyUserIconをPlayerIconDataに変換
    /// </summary>
    public override List<PlayerIconItem.Request> ConvertToIconData()
    {
        List<PlayerIconItem.Request> datas = new List<PlayerIconItem.Request>();

        foreach (KeyValuePair<int, UserIconData> item in data.userIconList)
        {
            PlayerIconItem.Request request = new PlayerIconItem.Request();

            request.icon_id = item.Value.icon_id;
            // The id is padded to four digits, so id 7 gives pe0007_tex.
            request.url = string.Format("/Image/icon/User2/pe{0:D4}_tex",
                item.Value.icon_id);
            // Selected only when the id matches the equipped id.
            request.isSelect = data.equipIconId == item.Value.icon_id;
            request.TapCallback = openSelectPopup;
            request.isActive = true;
            request.isMyList = data.isMyList;

            datas.Add(request);
        }

        // Sorted by ascending priority, looked up by the id's string form; priorities 5 and 2 give
        // 3, which is positive, so the second icon comes first.
        datas.Sort(
            (x, y) =>
                CacheManager.IconsMasterData[x.icon_id.ToString()].priority -
                CacheManager.IconsMasterData[y.icon_id.ToString()].priority
            );

        return datas;
    }


    #region イベント

    /// <summary>
    /// 設定ポップアップ表示
    /// </summary>
    void openSelectPopup(PlayerIconItem.Request data)
    {
        // A new popup is made on each tap; iconPopup keeps only the latest one.
        GameObject popup = Instantiate(EquipPopup);
        iconPopup = popup.GetComponent<PlayerIconPopup>();

        // Adds an entry for the detail popup above the one the list registered in OnEnable.
        BackButtonManager.Instance.SetEvent(this, closeSelectPopup, null);

        //ポップアップに渡すデータ生成
        IconPopupModel model = new IconPopupModel();

        // An equipped icon, or any icon in another player's list, gets an OK button that only
        // closes; otherwise the positive button changes the icon.
        UnityEngine.Events.UnityAction PositiveCallback =
            data.isSelect || !data.isMyList ? () => {
                closeSelectPopup();
                BackButtonManager.Instance.DeleteLastEvent();
            } : (UnityEngine.Events.UnityAction)(() => {
                selectIcon(data);
            });

        // In the OK-only case there is no negative callback.
        UnityEngine.Events.UnityAction NegativeCallback =
            data.isSelect || !data.isMyList ? null : (UnityEngine.Events.UnityAction)(() => {
                closeSelectPopup();
                BackButtonManager.Instance.DeleteLastEvent();
            });

        string title = CacheManager.IconsMasterData[data.icon_id.ToString()].name;
        string detail = CacheManager.IconsMasterData[data.icon_id.ToString()].comment;
        string resourcePath = data.url;
        string positiveLabel = data.isSelect || !data.isMyList ? "OK" : "変更";
        string negativeLabel = "キャンセル";

        model.Set(title, detail, resourcePath,
            positiveLabel, negativeLabel,
            PositiveCallback, NegativeCallback);

        iconPopup.Set(model);

        // Parented to the root of the footer's hierarchy and placed last so it draws above its
        // siblings; a zero sizeDelta makes it match its anchors.
        popup.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.root);
        popup.transform.SetAsLastSibling();
        RectTransform Rect = popup.transform as RectTransform;
        Rect.sizeDelta = Vector2.zero;
        Rect.localScale = Vector3.one;
        Rect.localPosition = Vector3.zero;
    }


    /// <summary>
    /// 設定ポップアップ非表示
    /// </summary>
    void closeSelectPopup()
    {
        // Does nothing when no detail popup is open; the reference is cleared only once the close
        // animation ends.
        if (iconPopup != null)
        {
            BackButtonManager.Instance.SetEneble(false);
            iconPopup.closeAnim.WaitBooleanEndEvent("PopupFlag", false,
                delegate () {
                    Destroy(iconPopup.gameObject);
                    iconPopup = null;
                    BackButtonManager.Instance.SetEneble(true);
                });
        }
    }


    //アイコン変更
    void selectIcon(PlayerIconItem.Request data)
    {
        if (IconChangeCallback != null)
        {
            IconChangeCallback.Invoke(data.icon_id);
        }

        // Two entries are removed, the detail popup's and the list's, because both close here
        // without going through their back-button actions.
        BackButtonManager.Instance.DeleteLastEvent();
        BackButtonManager.Instance.DeleteLastEvent();
        closeSelectPopup();
        close();
    }
    #endregion
}
