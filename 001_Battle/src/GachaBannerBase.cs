/*
 * A gacha banner tile loads its own image, routes taps and focus requests to the banner and
 * gacha-area controllers, and dims itself each frame according to how far it sits from the scroll
 * centre. Taps and focus changes are ignored while the shared GachaDataBase flag isCenterMoving is
 * set, so a banner cannot be chosen while the scroll view is still snapping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaBannerBase : MonoBehaviourCustom
{
    public GachaDataModel data { get; private set; }
    public Image bannerImg;
    public LimitingDistanceClick button;

    public ScrollCenterScaller scaller;
    [SerializeField]
    GameObject focusObj;
    private BannerController ctrlBanner;
    private GachaAreaController ctrlGachaArea;
    private GameObject targetObj;
    private System.IDisposable dis;

    void Awake()
    {
        // Cloning the material gives each banner its own instance, so per-banner changes do not
        // affect other images that share the original material.
        bannerImg.material = new Material(bannerImg.material);
    }

    public void Init(GachaAreaController _ctrlGachaArea, GachaDataModel _data, Dictionary<int,GameObject> bannerPosChangeDic, BannerController _ctrlBanner)
    {
        ctrlBanner = _ctrlBanner;
        ctrlGachaArea = _ctrlGachaArea;
        data = _data;
        // The id is zero-padded to four digits, so id 7 gives "/Image/Banner/bg0007_mini2_tex".
        string asset_name = "/Image/Banner/bg" + data.id.ToString().PadLeft(4, '0') + "_mini2_tex";
        UIAssetLoadController imgLoader = bannerImg.gameObject.AddComponent<UIAssetLoadController>();
        imgLoader.Load(asset_name, false, true);

        targetObj = this.gameObject.transform.parent.gameObject;
    }

    public void ProductionEnd()
    {
        if (this.dis != null)
        {
            this.dis.Dispose();
        }
        this.dis = null;
    }

    public void Click()
    {
        // Taps are dropped while the scroll view is still moving toward the centre, so the
        // selection cannot disagree with the banner that ends up centred.
        if (!SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving)
        {
            if (Singleton<GameUIManager>.Instance.IsButtonPushOk())
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                ctrlBanner.SelectBanner(data.id);
            }
        }
    }

    public void SetGachaFocus()
    {
        if (!SingletonMonoBehaviour<GachaDataBase>.Instance.isCenterMoving)
        {
            this.ctrlGachaArea.Init(data);
            this.ctrlBanner.SetBannerColor(data.id);
            this.ctrlBanner.SetArrow();
        }
    }
    void Update()
    {
        updateColor();
    }

    public void updateColor()
    {
        if(scaller != null)
        {
            // Brightness goes from 1.0 at the centre to 0.5 at distance equal to range, and
            // Mathf.Lerp clamps beyond that. For example, half the range gives 0.75. Alpha is
            // kept.
            var d = Mathf.Lerp(0.5f, 1.0f, 1.0f - scaller.distance / scaller.range);
            this.bannerImg.color = new Color(d, d, d, this.bannerImg.color.a);
        }
    }

    void OnDestroy()
    {
        if (this.bannerImg != null)
        {
            // Dropping the sprite and material references on destroy lets those assets be released
            // with the banner.
            this.bannerImg.sprite = null;
            this.bannerImg.material = null;
        }
    }
}
