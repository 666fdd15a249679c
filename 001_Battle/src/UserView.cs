/*
 * Fills a profile panel with the current user's name, public id, multi rank, rank progress,
 * comment, item count and icon, all read from the user data singleton. SetMyData writes the fields
 * once and records the shown icon id. After that, Update reloads the icon whenever the singleton's
 * IconId moves away from the recorded id. Start gives the icon its own copy of its material, and
 * OnDestroy frees only that copy.
 */
using UnityEngine;
using System.Collections;


using UnityEngine.UI;

public class UserView : MonoBehaviourCustom {

    public InputField_Fix UserName;
    public Text UserId;
    public Text MultiRank;
    public Text NextRank;
    public Slider MultiRankBar;
    public InputField_Fix UserComment;
    public Text Oracle;

    public RawImage Icon;
    public UIAssetLoadController IconLoader;

    /// <summary>
    /// Set only when Start made the copy, so OnDestroy never destroys a material shared with other
    /// objects.
    /// </summary>
    private bool isNewMaterial = false;

    /// <summary>
    /// The value -1 means no icon has been shown yet, and Update does nothing until SetMyData
    /// records a real id.
    /// </summary>
    private int cacheIconId = -1;

	private UserDataController userData;

    void Start()
    {
        if(Icon.material != null)
        {
            Icon.material = new Material(Icon.material);
            isNewMaterial = true;
        }

		userData = Singleton<UserDataController>.Instance;
    }

	void Update(){
		// For example, with 5 recorded and IconId now 7, Update loads pe0007_tex and records 7, so
		// the load happens once per change.
		if(cacheIconId == -1 ||
		   cacheIconId == Singleton<UserDataController>.Instance.IconId ||
		   userData == null){
			return;
		}

		IconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", userData.IconId), false, true);
		cacheIconId = userData.IconId;
	}

	void OnDestroy()
    {
        if(Icon != null && Icon.material != null && isNewMaterial)
        {
            GameObject.DestroyImmediate(Icon.material);
        }
    }

    public void SetMyData()
    {
        if (UserName != null)
            UserName.text = Singleton<UserDataController>.Instance.UserName;

        if (UserId != null)
            UserId.text = Singleton<UserDataController>.Instance.PublicId.ToString();

        if (MultiRank != null)
            MultiRank.text = Singleton<UserDataController>.Instance.MultiRankId.ToString();

        // With a rank point of 1000 and 250 earned, NextRank shows "750" and the bar below gets
        // 0.25.
        if (NextRank != null)
		{
			float needExp = CacheManager.MultiRankMasterData[Singleton<UserDataController>.Instance.MultiRankId.ToString()].point;
            float currentExp = Singleton<UserDataController>.Instance.Multi_rank_point;

			NextRank.text = (needExp -currentExp).ToString();
		}

		if (MultiRankBar != null)
		{
			float needExp = CacheManager.MultiRankMasterData[Singleton<UserDataController>.Instance.MultiRankId.ToString()].point;
			float currentExp = Singleton<UserDataController>.Instance.Multi_rank_point;
			
			MultiRankBar.value = currentExp / needExp;
		}

        if (UserComment != null)
            UserComment.text = Singleton<UserDataController>.Instance.Comment;

        // Values above 999999 are shown as "999999+" to keep the text short.
        if (Oracle != null)
            Oracle.text = Singleton<UserDataController>.Instance.BreakLimitItem > 999999 ? "999999+" : Singleton<UserDataController>.Instance.BreakLimitItem.ToString();

        if (IconLoader != null)
        {
              IconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", Singleton<UserDataController>.Instance.IconId), false, true);
			cacheIconId = Singleton<UserDataController>.Instance.IconId;
        }
    }

    /// <summary>
    /// Unlike SetMyData, this waits until the end of the frame. It shows the raw rank points and an
    /// uncapped item count, and loads the icon from the illust path. It also does not update
    /// cacheIconId.
    /// </summary>
    private IEnumerator setMyData()
    {
        yield return new WaitForEndOfFrame();

        if (UserName != null)
            UserName.text = Singleton<UserDataController>.Instance.UserName;

        if (UserId != null)
            UserId.text = Singleton<UserDataController>.Instance.PublicId.ToString();

        if (MultiRank != null)
            MultiRank.text = Singleton<UserDataController>.Instance.MultiRankId.ToString();

        if (NextRank != null)
            NextRank.text = Singleton<UserDataController>.Instance.Multi_rank_point.ToString();

        if (MultiRankBar != null)
        {
            float needExp = CacheManager.MultiRankMasterData[Singleton<UserDataController>.Instance.MultiRankId.ToString()].point;
            float currentExp = Singleton<UserDataController>.Instance.Multi_rank_point;

            MultiRankBar.value = currentExp / needExp;
        }

        if (UserComment != null)
            UserComment.text = Singleton<UserDataController>.Instance.Comment;

        if (Oracle != null)
            Oracle.text = Singleton<UserDataController>.Instance.BreakLimitItem.ToString();

        if (IconLoader != null)
        {
            IconLoader.Load("/Image/illust/Icon_128/" + string.Format("un{0:D4}_mini_tex", Singleton<UserDataController>.Instance.IconId), false, true);
        }
    }
}
