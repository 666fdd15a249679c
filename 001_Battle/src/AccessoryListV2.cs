/*
 * Shows one accessory as a list row. Set stores the sort result, shows the equipped and favorite
 * marks, starts the icon load, fills the magic view, then grays the row when the accessory is
 * limited or cannot be removed. A tap goes through SetClick to Click, which marks the row and
 * hands it to Controller. The count badge lives in num and is left alone by Set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アクセサリーの一覧
/// </summary>
public class AccessoryListV2 : MonoBehaviourCustom
{
    public AccessoryViewV2 View;                    // 表示系
    public UIAssetLoadController IconLoader;        // アイコンロード
    public RawImage Icon;                           // イメージ
    public AccessoryListControllerV2 Controller;
    public GameObject ExChangeNum;
    public GameObject EquipIcon;
    public GameObject FavoriteIcon;
    public GameObject ClickIcon;
    public Text ExValueText;

    public bool ExChangeflag;

    private int num = 0;

    public AccessorySortV2.Result data;

    /// <summary>
    /// Each row gets its own material instance, so a change to it does not reach other icons that
    /// share the original.
    /// </summary>
    void Awake()
	{
		// マテリアルは新規に作る
		Icon.material = new Material(Icon.material);
	}

    /// <summary>
    /// クリック
    /// </summary>
    public void SetClick()
    {
        // SetNoClick turns this on and nothing in this class turns it off; Click itself does not
        // check it.
        if (NoClick) return;

        Click();
    }

    /// <summary>
    /// セット初回時
    /// </summary>
    /// <param name="sortResult"></param>
    public void Set(AccessorySortV2.Result sortResult, bool Equip)
    {
        data = sortResult;
        EquipIcon.SetActive(Equip);
        
        bool fav = sortResult.favorite > 0;
        FavoriteIcon.SetActive(fav);

        // True when equipped, otherwise it follows the favorite mark, so only an unequipped,
        // unfavorited row gets false.
        ExChangeflag = Equip;
        if (!Equip) ExChangeflag = fav;

        // Stopping the load started earlier by name keeps a slower, older load from setting its
        // texture after this one.
        StopCoroutine("ImageSet");
        StartCoroutine("ImageSet", sortResult);

        View.Set(sortResult);
        View.Observe();

        SetClickIconActive(false);

        UpdateView();
    }
    public void UpdateView()
    {
        // SetEnableIcon colors the same four graphics from a caller's flag, so whichever of the
        // two runs last decides the colors.
        Color color = data.isLimit || data.isNotRemove ? Color.gray : Color.white;
        Icon.color = color;
        View.job01Icon.color = color;
        View.job02Icon.color = color;
        FavoriteIcon.GetComponent<Image>().color = color;
    }
    public void SetEnableIcon(bool isEnable)
    {
        Color color = !isEnable ? Color.gray : Color.white;
        Icon.color = color;
        View.job01Icon.color = color;
        View.job02Icon.color = color;
        FavoriteIcon.GetComponent<Image>().color = color;
    }
    public void Set(AccessorySortV2.Result sortResult, bool Equip, int resolveNumber)
    {
        SetRemoveNum(resolveNumber);
        Set(sortResult, Equip);
    }

    /// <summary>
    /// 表示用のイメージを切り替え
    /// </summary>
    /// <param name="accessory"></param>
    /// <returns></returns>
    IEnumerator ImageSet(UserAccessoryData accessory)
    {
        // The icon stays hidden until the new texture is set, so the old image never shows with
        // new data.
        Icon.enabled = false;
        
        // 画像ロードを行う
        IconLoader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        IconLoader.DestroyAssetLoadParentObj();
        IconLoader.MakeAssetLoadingObj(IconLoader.LoadUIsize, IconLoader.transform.parent);
        // The texture id comes from the upgrade master entry for this accessory's id and rank,
        // padded to four digits: id 12 gives /Image/icon/Equip/eq0012_tex.
        string path = string.Format("/Image/icon/Equip/eq{0:D4}_tex",
                CacheManager.AccessoryUpgradeMasterData[accessory.accessoryDM.id.ToString()][accessory.rank.ToString()].id);
        // AssetBundle読み込み
        using(NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(
            path, true))
        {
            // 結果待ち
            while (!response.IsDone)
            {
                yield return 0;
            }
        
            // イメージをセット
            Icon.texture = response.AssetBundle as Texture2D;
            IconLoader.DestroyAssetLoadParentObj();
            Icon.enabled = true;    // 再表示
        }
    }


    /// <summary>
    /// アクセサリーの情報を取得する
    /// </summary>
    /// <returns></returns>
    public UserAccessoryData GetAccessoryData()
    {
        return data;
    }

    /// <summary>
    /// クリックされた
    /// </summary>
    public void Click()
    {
        // コントローラが設定されていなければ何もしない
        if(Controller == null) return;        
        SetClickIconActive(true);
        Controller.SetTargetAccessory(this);
    }

    public void SetClickIconActive(bool flag)
    {
        ClickIcon.SetActive(flag);
    }

    private bool NoClick = false;
    public void SetNoClick()
    {
        NoClick = true;
        ClickIcon.SetActive(false);
        SetRemoveNum(0);
    }

    public void SetRemoveNum(int num)
    {
        this.num = num;
        // Zero hides the badge; any other value, negatives included, shows its number, so 3 shows
        // "3".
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

    public int GetRemoveNum()
    {
        return num;
    }
}
