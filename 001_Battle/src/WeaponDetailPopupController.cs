/*
 * Opens a weapon detail popup and closes it with an animation. Each Init method takes the same
 * steps: it gives the weapon image its own material, raises the "SceneAnimFlag" animator bool, and
 * loads the weapon's colour and alpha textures. It then instantiates DetailBase under
 * DetailBaseParant and passes the weapon data to that copy's WeaponDetailController. The Init
 * methods differ in which WeaponDetailController initializer they call and in how the popup is
 * closed. Each one registers a back-button event that runs End, and InitResultWeapon also lets
 * thisBtn close the popup.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 武器の詳細画面のポップアップクラス
/// </summary>
public class WeaponDetailPopupController : MonoBehaviour
{

    /// <summary>
    /// Path prefix for the weapon textures. The weapon id, formatted through Complete(4), is
    /// appended to it, followed by "_c_tex" for the colour texture or "_a_tex" for the alpha
    /// texture.
    /// </summary>
    public const string filePath = "/Image/illust/Weapon/wt";

    public Button thisBtn;
    /// <summary>
    /// 情報表示を含めた詳細画面例
    /// </summary>
    public GameObject DetailBase;
    /// <summary>
    /// 情報表示を含めた詳細画面の親
    /// </summary>
    public GameObject DetailBaseParant;
    /// <summary>
    /// 武器画像UIを追加する場所
    /// </summary>
    public Image WeaponImage;

    public Animator anim;

    /// <summary>
    /// Used only by InitResultWeapon. Whichever close path fires first sets it, and both the button
    /// filter and the back-button handler check it. This way a button tap and a back press cannot
    /// both start End.
    /// </summary>
    bool IsEnd;
    #region Init系

    /// <summary>
    /// リザルト画面から遷移時に使用
    /// </summary>
    /// <param name="dataModel">Data model.</param>
    public void InitResultWeapon(WeaponDataModel dataModel)
    {
        
        //画像のmaterialを武器詳細用マテリアルに変更
        Image wfImage = WeaponImage.GetComponent<Image>();
        if (wfImage != null)
        {
            // Replaces the Image's material with a new Material instance copied from the current
            // one, so this popup does not use the shared material object.
            wfImage.material = new Material(wfImage.material);
        }
        // Raising this flag plays the opening animation; End lowers it again to play the closing
        // animation.
        anim.SetBool("SceneAnimFlag", true);
        //武器画像読込
        UIAssetLoadController assetLoadController = WeaponImage.GetComponent<UIAssetLoadController>();
        // The colour and alpha paths are built from the same id; only the suffix differs.
        assetLoadController.LoadWithAlpha(filePath + dataModel.id.Complete(4) + "_c_tex", filePath + dataModel.id.Complete(4) + "_a_tex");

        GameObject detailBase = Instantiate(DetailBase);
        detailBase.transform.SetParent(DetailBaseParant.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(detailBase, Vector3.one);

        // The WeaponDetailController comes from the new copy, not from the DetailBase template, so
        // each popup fills its own detail view.
        WeaponDetailController former = detailBase.GetComponent<WeaponDetailController>();
        former.InitNoUserWeapon(dataModel);
        // The filter drops taps made with two or more fingers, taps while Escape is held, and taps
        // after closing has already begun.
        thisBtn.OnClickAsObservable()
             .Where(x => !IsEnd && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
             .Subscribe(_ =>
             {
                 IsEnd = true;
                 // At this point the last back-button event is the one this method registers
                 // below. Removing it stops a later back press from firing on a destroyed popup.
                 Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                 StartCoroutine(End());
             })
             .AddTo(this);

        // The IsEnd check here mirrors the button filter. Whichever of the two closes first, the
        // other becomes a no-op.
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            if (IsEnd)
            {
                return;
            }
            IsEnd = true;
            StartCoroutine(End());
        });
    }

    /// <summary>
    /// Besides the weapon data, this forwards isSub, isFavorite and the optional action callback to
    /// WeaponDetailController.InitUserWeapon unchanged. Only the back button closes this variant.
    /// </summary>
    public void InitUserWeapon(UserWeaponData data, bool isSub=false, bool isFavorite=false, System.Action<UserWeaponData> action = null)
    {
        //オブジェクトをInstantiate
        //Rectの設定を行う
        //DetailBaseにデータを送る
        //画像のmaterialを武器詳細用マテリアルに変更
        Image wfImage = WeaponImage.GetComponent<Image>();
        if (wfImage != null)
        {
            wfImage.material = new Material(wfImage.material);
        }

        anim.SetBool("SceneAnimFlag", true);
        //武器画像読込
        UIAssetLoadController assetLoadController = WeaponImage.GetComponent<UIAssetLoadController>();
        assetLoadController.LoadWithAlpha(filePath + data.weapon_id.Complete(4) + "_c_tex", filePath + data.weapon_id.Complete(4) + "_a_tex");

        GameObject detailBase = Instantiate(DetailBase);
        detailBase.transform.SetParent(DetailBaseParant.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(detailBase, Vector3.one);

		WeaponDetailController former = detailBase.GetComponent<WeaponDetailController>();
		former.InitUserWeapon(data, isSub, isFavorite, action);

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            StartCoroutine(End());
        });
    }

    public void InitNoUserWeapon(WeaponDataModel dataModel)
    {
        //画像のmaterialを武器詳細用マテリアルに変更
        Image wfImage = WeaponImage.GetComponent<Image>();
        if (wfImage != null)
        {
            wfImage.material = new Material(wfImage.material);
        }

		anim.SetBool("SceneAnimFlag", true);
		//武器画像読込
        UIAssetLoadController assetLoadController = WeaponImage.GetComponent<UIAssetLoadController>();
        assetLoadController.LoadWithAlpha(filePath + dataModel.id.Complete(4) + "_c_tex", filePath + dataModel.id.Complete(4) + "_a_tex");

        GameObject detailBase = Instantiate(DetailBase);
        detailBase.transform.SetParent(DetailBaseParant.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(detailBase, Vector3.one);

        WeaponDetailController former = detailBase.GetComponent<WeaponDetailController>();
        former.InitNoUserWeapon(dataModel);
        
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            StartCoroutine(End());
        });
    }

		/// <summary>
		/// Shows a weapon with level, awakening count and exp supplied by the caller. These values
		/// and isSub go straight to InitOtherUserWeapon.
		/// </summary>
		public void InitOtherWeapon(WeaponDataModel dataModel, int level, int awakeNum, int exp, bool isSub = false)
        {
        //画像のmaterialを武器詳細用マテリアルに変更
        Image wfImage = WeaponImage.GetComponent<Image>();
        if (wfImage != null)
        {
            wfImage.material = new Material(wfImage.material);
        }

        anim.SetBool("SceneAnimFlag", true);
        //武器画像読込
        UIAssetLoadController assetLoadController = WeaponImage.GetComponent<UIAssetLoadController>();
        assetLoadController.LoadWithAlpha(filePath + dataModel.id.Complete(4) + "_c_tex", filePath + dataModel.id.Complete(4) + "_a_tex");
        
        GameObject detailBase = Instantiate(DetailBase);
        detailBase.transform.SetParent(DetailBaseParant.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform(detailBase, Vector3.one);

        WeaponDetailController former = detailBase.GetComponent<WeaponDetailController>();
		former.InitOtherUserWeapon(dataModel, level, awakeNum, exp, isSub);
    
        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            StartCoroutine(End());
        });
    }
    #endregion

    #region 画面制御
    /// <summary>
    /// ポップアップを閉じる前の制御
    /// </summary>
    public IEnumerator End()
    {
        // The back button stays disabled for the 0.3 second close animation. This stops another
        // back press from starting a second End meanwhile.
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        anim.SetBool("SceneAnimFlag",false);
        yield return new WaitForSeconds(0.3f);
        // Destroy takes effect at the end of the frame, so the next line still runs and re-enables
        // the back button.
        Destroy(gameObject);
        Singleton<BackButtonManager>.Instance.SetEneble(true);
    }
    #endregion
}
