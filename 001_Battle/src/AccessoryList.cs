/*
 * Represents one accessory entry in the list. Set stores the sorted record, shows the equipped and
 * favorite markers, loads the icon texture in a coroutine and refreshes the shared view. Click
 * marks the entry as selected and reports it to the AccessoryListController. A separate count,
 * shown in ExChangeNum, holds how many of this entry are picked for refining, and SetNoClick turns
 * a copy into a display-only icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AccessoryList : MonoBehaviourCustom
{
    /// <summary> アクセサリーの情報を表示するクラス </summary>
    public AccessoryView View;
    /// <summary> アイコンを読み込むためのクラス </summary>
    public UIAssetLoadController IconLoader;
    /// <summary> アイコンの画像 </summary>
    public RawImage Icon;
    /// <summary> アクセサリーリストを管理するコントローラー </summary>
    public AccessoryListController Controller;
    /// <summary> 精練のときの精練数字を表示するオブジェクト </summary>
    public GameObject ExChangeNum;
    /// <summary> 装備中アイコン </summary>
    public GameObject EquipIcon;
    /// <summary> お気に入りアイコン </summary>
    public GameObject FavoriteIcon;
    /// <summary> 選択時に表示するアイコン </summary>
    public GameObject ClickIcon;
    /// <summary> 精練したとき数値を表示するテキスト </summary>
    public Text ExValueText;
    /// <summary>
    /// True when the accessory is equipped or is a favorite, as computed in Set.
    /// </summary>
    public bool ExChangeflag = false;
    /// <summary> 精練数字 </summary>
    int num = 0;
    /// <summary>
    /// Sorted record from the last Set call; UpdateView and GetAccessoryData read it, so Set must
    /// come first.
    /// </summary>
    AccessorySort.Result data;
    /// <summary> 精練かクリックか </summary>
    bool NoClick = false;

    /// <summary>
    /// クックしたときの処理
    /// </summary>
    public void SetClick()
    {
        if (NoClick)
        {
            return;
        }
        Click();
    }
    /// <summary>
    /// 情報をセットする
    /// </summary>
    /// <param name="sortResult">ソートしたあとのデータ</param>
    /// <param name="Equip">装備中か</param>
    public void Set(AccessorySort.Result sortResult, bool Equip)
    {
        data = sortResult;
        EquipIcon.SetActive(Equip);
        bool isFavorite = sortResult.favorite > 0;
        FavoriteIcon.SetActive(isFavorite);
        ExChangeflag = Equip;
        if (!Equip)
        {
            ExChangeflag = isFavorite;
        }
        // Stops a load still running from an earlier Set so that an older texture cannot overwrite
        // the new one. The string form is needed because StopCoroutine by name only stops
        // coroutines started by name.
        StopCoroutine("ImageSet");
        StartCoroutine("ImageSet", sortResult);
        View.Set(sortResult);
        View.Observe();
        // The selection marker is cleared on every Set.
        SetClickIconActive(false);
        UpdateView();
    }

    public void UpdateView()
    {
        // Grays the icon, the job icons, the favorite marker and the rarity when the record is
        // limited or cannot be removed; otherwise they are white.
        Color color = data.isLimit || data.isNotRemove ? Color.gray : Color.white;
        Icon.color = color;
        View.job01Icon.color = color;
        View.job02Icon.color = color;
        FavoriteIcon.GetComponent<Image>().color = color;
        View.Rarity.color = color;
    }

    /// <summary>
    /// 情報をセットする
    /// </summary>
    /// <param name="sortResult">ソートされたデータ</param>
    /// <param name="Equip">装着中か</param>
    /// <param name="resolveNumber">精練数</param>
    public void Set(AccessorySort.Result sortResult, bool Equip, int resolveNumber)
    {
        // The count is applied before Set, which does not change it.
        SetRemoveNum(resolveNumber);
        Set(sortResult, Equip);
    }

    /// <summary>
    /// アイコン画像をセットする
    /// </summary>
    /// <param name="accessory"></param>
    /// <returns></returns>
    IEnumerator ImageSet(UserAccessoryData accessory)
    {
        // The icon stays hidden behind a loading indicator under IconLoader's parent until the
        // asset bundle finishes, checked once per frame.
        Icon.enabled = false;
        IconLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        IconLoader.MakeAssetLoadingObj(IconLoader.LoadUIsize, IconLoader.transform.parent, null);
        using (NetworkManager.NetworkResponse response = NetworkManager.Instance.LoadAssetBundle("/Image/icon/Equip/eq" + UnitStatusView.ConvertID(accessory.accessoryDM.id) + "_tex", true, false, 0, string.Empty))
        {
            while (!response.IsDone)
            {
                yield return 0;
            }
            // The loaded object is cast with as, so a result of another type leaves the texture
            // null.
            Icon.texture = ((object)response.AssetBundle as Texture2D);
            IconLoader.DestroyAssetLoadParentObj();
            Icon.enabled = true;
        }
    }
    /// <summary>
    /// アクセサリーのデータを取得
    /// </summary>
    /// <returns>アクセサリーデータ</returns>
    public UserAccessoryData GetAccessoryData()
    {
        return data;
    }
    /// <summary>
    /// クリックしたときの処理
    /// </summary>
    public void Click()
    {
        SetClickIconActive(true);
        Controller.SetTargetAccessory(this);
    }
    /// <summary>
    /// クリックした際のアイコンのアクティブを切り替え
    /// </summary>
    /// <param name="flag">表示するなら true、非表示なら false</param>
    public void SetClickIconActive(bool flag)
    {
        ClickIcon.SetActive(flag);
    }
    /// <summary>
    /// クリックしないモードに
    /// </summary>
    public void SetNoClick()
    {
        // Used for copies shown in the exchange popup: SetClick then returns early, and the
        // refining count is cleared.
        NoClick = true;
        ClickIcon.SetActive(false);
        SetRemoveNum(0);
    }
    /// <summary>
    /// 精練数字をセットする
    /// </summary>
    /// <param name="num">精練数字</param>
    public void SetRemoveNum(int num)
    {
        this.num = num;
        // Zero hides the count badge; any other value, including a negative one, shows the badge
        // with that number.
        if (this.num == 0)
        {
            ExChangeNum.SetActive(false);
        }
        else
        {
            ExChangeNum.SetActive(true);
            ExValueText.text = num.ToString();
        }
    }
    /// <summary>
    /// 精練数字を取得
    /// </summary>
    /// <returns>精練数字</returns>
    public int GetRemoveNum()
    {
        return num;
    }
}
