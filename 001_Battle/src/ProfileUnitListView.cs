/*
 * Shows one unit entry in a profile list. Set stores a Data object, and Observe then writes it
 * into the name, level and strength texts, the awakening badges, and the icons that load
 * asynchronously. Taps arriving through Click or Tap pass that same Data to its TapCallback. Set
 * must run before Observe or a tap, and Awake wires the click stream before either.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ProfileUnitListView : MonoBehaviour
{
#region Dataclass
    /// <summary>
    /// The constructor starts the three lists empty, so Observe's ToArray calls work when no
    /// weapons or skins are assigned.
    /// </summary>
    public class Data
    {
        public UserUnitData	unit;
        public UserAccessoryData accessory1;
        public UserAccessoryData accessory2;
        public System.Collections.Generic.List<UserWeaponData>	mainWeapons;
        public System.Collections.Generic.List<UserWeaponData>	subWeapons;
        public System.Collections.Generic.List<int> skinIds;
        public UnityEngine.Events.UnityAction<ProfileUnitListView.Data>	TapCallback;

        public bool isActive;
        /// <summary>
        /// Defaults to true, which hides BlackPanel in Observe; false shows it.
        /// </summary>
        public bool isFocusActive = true;

        public Data()
        {
            mainWeapons = new System.Collections.Generic.List<UserWeaponData>();
            subWeapons = new System.Collections.Generic.List<UserWeaponData>();
            skinIds = new System.Collections.Generic.List<int>();
        }
    }

    protected ProfileUnitListView.Data	data;
#endregion // Dataclass

#region Members
    // ユニットアイコン
    public RawImage	UnitIconImage = null;
    // アイコン画像のロード用アセットローダー
    public BaseRankingView.CommonAssetLoader UnitLoader;
    // ジョブアイコン
    public RawImage	JobIconImage = null;
    // アイコン画像のロード用アセットローダー
    public BaseRankingView.CommonAssetLoader JobLoader;
    // 名前テキスト
    public Text	NameText = null;
    // レベルテキスト
    public Text	LevelText = null;
    // 黒パネル
    public GameObject BlackPanel = null;  
    // 強さ
    public Text ComprehensiveText = null;
    // 覚醒
    public GameObject AwakeObj;
    public Text AwakeText;
    // 超覚醒
    public GameObject SuperAwakeObj;
#endregion // Members

    // ユニットボタン
    public LimitingDistanceClick	Click = null;

    void Awake()
    {
        if (Click != null) {

            Click.OnClick = new LimitingDistanceClick.LimitClick();

            // Where skips presses while GameUIManager refuses button input. First then Repeat
            // takes one accepted press and resubscribes, so each accepted press is handled once.
            // The callback reads this.data at tap time, so it uses whatever Set last stored.
            Click.OnClick.AsObservable().Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk()).First().Repeat().Subscribe(_ =>
            {
                //ボタンが押された時の音を再生する
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", "ts0003");

                if (this.data.TapCallback != null) {
                    this.data.TapCallback( this.data );
                }
            }); 
        }
    }

    /// <summary>
    /// データオブジェクトのセット
    /// </summary>
    public void	Set( ProfileUnitListView.Data data )
    {
        this.data = data;
    }

    public void	Observe()
    {
        // Here isActive is true when no data is set, and the object is hidden.
        bool isActive = (this.data == null);

        this.gameObject.SetActive(!isActive);
        if (isActive) {
            return;
        }

        // This overrides the previous SetActive with the data's own visibility flag.
        this.gameObject.SetActive( this.data.isActive );
        if (!this.data.isActive) {
            return;
        }

        if (this.data.unit == null) {
            return;
        }

        if (this.NameText != null) {
            this.NameText.text = this.data.unit.unitDM.nickname + this.data.unit.unitDM.name;
        }

        if (this.LevelText != null) {
            this.LevelText.text = this.data.unit.level.ToString();
        }

        if (this.ComprehensiveText != null) {
            // The strength figure combines the unit with both accessories and every main and sub
            // weapon under PointOption.ALL.
            var point = data.unit.GetPoint(new UserAccessoryData[] {data.accessory1, data.accessory2}, data.mainWeapons.ToArray(), data.subWeapons.ToArray(), ComprehensiveExtensions.PointOption.ALL);
            this.ComprehensiveText.text = point.ToString();
        }

        SetAwakening();

        // Stops icon loads from an earlier Observe, so they cannot finish into the images after
        // the new ones start.
        StopAllCoroutines();
        
        // Unity cannot start coroutines on an object that is inactive in the hierarchy, for
        // example under a hidden parent. In that case the icons and BlackPanel are left unchanged.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
            
        UnitAssetPath path = new UnitAssetPath(CacheManager.UnitMasterData[this.data.unit.unit_id.ToString()].id, this.data.unit.skin_id);
        string icon_path = GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(path);
        // The job id is zero-padded to four digits, e.g. job_id 12 gives jo0012_mini_tex.
        string job_path = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex",CacheManager.UnitMasterData[this.data.unit.unit_id.ToString()].job_id);

        StartCoroutine(UnitLoader.LoadImage(icon_path, UnitIconImage));
        StartCoroutine(JobLoader.LoadImage(job_path, JobIconImage));

        this.BlackPanel.SetActive(!this.data.isFocusActive);
    }

    /// <summary>
    /// Unlike the Click path, this plays no sound and skips the button-ready check.
    /// </summary>
    public void Tap()
    {
        if (this.data.TapCallback != null) {
            this.data.TapCallback(data);
        }
    }

    private void SetAwakening()
    {
        bool isAwake = data.unit.AwakeDM != null;
        // Super awakening needs AwakeDM and a flag of exactly 1, and the two badges never show
        // together. Flag 1 shows SuperAwakeObj, any other flag shows AwakeObj, and no AwakeDM
        // hides both and blanks AwakeText.
        bool isSuperAwake = isAwake ? data.unit.AwakeDM.super_awakening_flag == 1 : false;

        if (AwakeObj != null)
        {
            AwakeObj.SetActive(isAwake && !isSuperAwake);
        }

        if (SuperAwakeObj != null)
        {
            SuperAwakeObj.SetActive(isAwake && isSuperAwake);
        }

        if (AwakeText != null)
        {
            AwakeText.text = isAwake ? data.unit.AwakeDM.awakening.ToString() : string.Empty;
        }
    }
}
