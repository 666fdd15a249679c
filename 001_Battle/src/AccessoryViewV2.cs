/*
 * Displays one accessory's name, flavour text, upgrade count, effects, icon and up to two
 * equippable-job icons. A caller passes user data or an upgrade master id to Set, and Observe then
 * reads the accessory and rank master row and loads the images. Job icons load asynchronously from
 * asset bundles while a reusable loading placeholder is shown, and SetNull clears the texts for an
 * empty slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AccessoryViewV2 : MonoBehaviourCustom
{
    protected UserAccessoryData userAccessory;

    public UIAssetLoadController IconLoader;
    public RawImage Icon;
    public RawImage job01Icon;
    public RawImage job02Icon;
    public UIAssetLoadController Job01Loader;
    public UIAssetLoadController Job02Loader;
    private GameObject loadingIcon01 = null, loadingIcon02 = null;
    // 全ジョブ
    public Texture AllJobIcon;
    public Text Name;
    public Text Info;
    public UpgradeView Rank;
    public AccessoryMagicView Magic;

    void Awake()
    {
        // The icon gets its own copy of the material, so changes made to it affect only this view.
        Icon.material = new Material(Icon.material);
    }

    /// <summary>
    /// Only stores the data and passes it to Magic; Observe must be called afterwards for the texts
    /// and images to update.
    /// </summary>
    public void Set(UserAccessoryData userAccessory)
    {
        // 各データ
        this.userAccessory = userAccessory;
        //------------------------
        // アクセの効果表示
        if (Magic != null)
        {
            Magic.Set(userAccessory);
        }
    }

    /// <summary>
    /// Finds the upgrade row whose id matches by scanning every accessory and rank in the master
    /// table, stopping at the first match, then shows it as an accessory the player does not own.
    /// </summary>
    public void Set(int upgrade_id)
    {
        AccessoryUpgradeDataModel updataModel = null;

        foreach (var acce in CacheManager.AccessoryUpgradeMasterData)
        {
            foreach (var rank in acce.Value)
            {
                if (upgrade_id == rank.Value.id)
                {
                    updataModel = rank.Value;
                    break;
                }
            }
            if (updataModel != null)
            {
                break;
            }
        }

        Set(Singleton<GameDataManager>.Instance.userAccessoryData.SetNoUserAccessory(updataModel.accessory_id, updataModel.rank));
        Observe();
    }

    public void Observe()
    {
        // Does nothing until Set has provided data.
        if (userAccessory == null)
        {
            return;
        }

        //------------------------
        // アクセ名
        if (Name != null)
        {
            // Name and flavour both come from the row keyed by accessory id and current rank, so
            // the text changes as rank rises.
            string accName = CacheManager.AccessoryUpgradeMasterData[userAccessory.accessory_id.ToString()][userAccessory.rank.ToString()].name;
            Name.text = accName;
        }

        //------------------------
        // 説明文
        if (Info != null)
        {
            Info.text = CacheManager.AccessoryUpgradeMasterData[userAccessory.accessory_id.ToString()][userAccessory.rank.ToString()].flavor;
        }

        //------------------------
        // アクセランク
        if (Rank != null)
        {
            Rank.SetAccessoryRank(userAccessory.upgradeNum, userAccessory.accessoryDM.rarity);
        }

        //------------------------
        // 効果表示の更新
        if (Magic != null)
        {
            Magic.Observe();
        }

        setJobLimit();

        //------------------------
        // 画像
        if (IconLoader != null && Icon != null)
        {
            ImageLoad();
        }
    }

    public void SetNull()
    {
        //------------------------
        // アクセ名
        if (Name != null)
        {
            Name.text = string.Empty;
        }

        //------------------------
        // 説明文
        if (Info != null)
        {
            Info.text = string.Empty;
        }
        //------------------------
        // 効果を隠す
        if (Magic != null)
        {
            Magic.SetActiveTexts(false);
        }

        if (Icon != null) Icon.enabled = false;

        // Rank 0 of 0 clears the upgrade display for an empty slot.
        if (Rank != null) Rank.SetAccessoryRank(0, 0);
    }

    //------------------------
    // アクセサリの画像読込
    protected virtual void ImageLoad()
    {
        AccessoryUpgradeDataModel upgradeModel = CacheManager.AccessoryUpgradeMasterData[userAccessory.accessoryDM.id.ToString()][userAccessory.rank.ToString()];
        // Icon path uses the upgrade row's id padded to four digits, e.g. id 12 gives
        // "eq0012_tex"; the previous load is destroyed before the new one starts.
        string path = string.Format("/Image/icon/Equip/eq{0:D4}_tex", upgradeModel.id);
        Icon.enabled = true;
        IconLoader.DestroyAssetLoadParentObj();
        IconLoader.Load(path);
    }

    //------------------------
    // ジョブ装備制限
    private void setJobLimit()
    {
        // A null job list means the accessory fits every job, shown as the all-jobs icon.
        var jobs = userAccessory.GetEquipJob();
        if (jobs == null)
        {
            setAllJob();
            return;
        }

        if (Job01Loader != null)
        {
            // The loading placeholder for each slot is created once and reused on later refreshes.
            if (loadingIcon01 == null) loadingIcon01 = Job01Loader.MakeAssetLoadingObjDontDestroyAtNotActive(Job01Loader.LoadUIsize, Job01Loader.transform);

            if (AccessorySortV2.IsActiveJob((int)jobs[0]))
            {
                job01Icon.gameObject.SetActive(true);
                StartCoroutine(loadJobIcon(jobs[0], job01Icon, loadingIcon01));
            }
            else
            {
                job01Icon.gameObject.SetActive(false);
            }
        }

        if (Job02Loader != null)
        {
            if (loadingIcon02 == null) loadingIcon02 = Job02Loader.MakeAssetLoadingObjDontDestroyAtNotActive(Job02Loader.LoadUIsize, Job02Loader.transform);

            // The second icon appears only when there are at least two jobs and the second one
            // passes IsActiveJob.
            bool flg = jobs.Count > 1;
            if (flg) flg = AccessorySortV2.IsActiveJob((int)jobs[1]);

            job02Icon.gameObject.SetActive(flg);
            if (flg)
            {
                StartCoroutine(loadJobIcon(jobs[1], job02Icon, loadingIcon02));
            }
        }
    }

    private void loadJobIcon(Job job, UIAssetLoadController target)
    {
        string path = "/Image/icon/job_mini/jo" + string.Format("{0:D4}", (int)job) + "_mini_tex";
        target.Load(path);
    }

    /// <summary>
    /// Hides the image and shows the placeholder while the job's mini icon loads, e.g. job 7 reads
    /// "jo0007_mini_tex"; on a load error the image keeps its previous texture but is shown again.
    /// </summary>
    private IEnumerator loadJobIcon(Job job, RawImage target, GameObject loadingIcon)
    {
        string path = "/Image/icon/job_mini/jo" + string.Format("{0:D4}", (int)job) + "_mini_tex";
        target.enabled = false;
        loadingIcon.SetActive(true);
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
        {
            while (!response.IsDone)
            {
                yield return null;
            }
            if (response.Error == null)
            {
                target.texture = response.AssetBundle as Texture2D;
            }
        }
        loadingIcon.SetActive(false);
        target.enabled = true;
    }

    private void setAllJob()
    {
        // Both job images must be assigned; otherwise nothing changes.
        if (job01Icon == null || job02Icon == null) return;
        job01Icon.texture = AllJobIcon;
        job01Icon.gameObject.SetActive(true);
        job02Icon.gameObject.SetActive(false);
    }
}
