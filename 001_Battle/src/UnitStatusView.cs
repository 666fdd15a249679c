/*
 * Base view for a unit's status panel. SetData stores the unit, and UpdateUnitStatus fills the
 * text fields or, for id 0, zeroes them and hides the big image. Stat fields are prefixed with
 * TextBase strings. The accessory fields show ComboExtensions parameters minus the raw stats.
 * UpdateUnitStatus then loads the big tanzaku image through a coroutine and calls the SetImage
 * hook that subclasses override. ObserveAccessory fills the accessory slots from GameDataManager
 * using the unit's equipped ids.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UnitStatusView : MonoBehaviourCustom
{
		//大画像
		public UIAssetLoadController unitProxy;

		//公開アクセサリ
		public AccessoryView[] AccessoryView;

		//名前
		public UnityEngine.UI.Text Name;

		//レベル
		public UnityEngine.UI.Text Level;

		//次のレベルまでの経験値
		public UnityEngine.UI.Text Exp;

		//覚醒段階
		public UnityEngine.UI.Text Limit_over_num;

		//HP
		public UnityEngine.UI.Text Hp;

		//Atk
		public UnityEngine.UI.Text Atk;

		//Agl
		public UnityEngine.UI.Text Agl;

		//アクセサリーHP
		public UnityEngine.UI.Text acsHp;

		//アクセサリーATK
		public UnityEngine.UI.Text acsAtk;

		//アクセサリーAGL
		public UnityEngine.UI.Text acsAgl;

		/// <summary>
		/// Label prefixes put in front of each displayed value; all are empty by default.
		/// </summary>
		public UnitTextBase TextBase = new UnitTextBase();

		//レアリティ
		public UnitRartyView rartyView;

		//ジョブ
		public UnitJobView jobView;

		//アクセサリをいじる用
		private Texture2D accessory;

		/// <summary>
		/// Must be set through SetData before UpdateUnitStatus or ObserveAccessory run.
		/// </summary>
		protected UserUnitData data;

		
		private GameObject unitLoadingIcon;

		void Awake ()
		{

		}

		public virtual void Start ()
		{

		}

		public void SetData (UserUnitData Data)
		{
				data = Data;
		}

		public virtual void UpdateUnitStatus ()
		{

				// An id of 0 means no owned unit: fields read "0", rarity icons and job icons are
				// hidden, and neither the image nor SetImage runs.
				if (data.id == 0) {
						NoUserUnitID (false);

						if (unitProxy != null) unitProxy.gameObject.SetActive(false);

						return;
				}

				// NoUserUnitID(true) also writes "0" first, but each field present is overwritten
				// below.
				NoUserUnitID (true);
				if (unitProxy != null) unitProxy.gameObject.SetActive(true);

                UnitParameter unitParameter = ComboExtensions.GetUnitParameter((int)data.unit_id);

				if (Name != null)
						Name.text = TextBase.Name + data.unitDM.name;

				if (Level != null)
						Level.text = TextBase.Level + data.level.ToString ();

				if (Exp != null) {
						string Fixtext = "0";
						// Remaining experience is the level's table value minus current exp; "0"
						// at max level.
						if (data.level < data.max_lv) Fixtext = (CacheManager.UnitExpMasterData [data.level.ToString ()].exp - data.exp).ToString ();
						Exp.text = Fixtext;
				}

				if (Limit_over_num != null)
						Limit_over_num.text = TextBase.Limit_over_num + data.limit_over_num.ToString ();

				if (Hp != null)
						Hp.text = TextBase.Hp + data.hp.ToString ();

				if (Atk != null)
						Atk.text = TextBase.Atk + data.atk.ToString ();

				if (Agl != null)
						Agl.text = TextBase.Agl + data.agi.ToString ();

				//アクセサリーのいじる用
				if (acsHp != null)
            acsHp.text = (unitParameter.HP-data.hp).ToString();

				if (acsAtk != null)
            acsAtk.text = (unitParameter.Atk - data.atk).ToString();

				if (acsAgl != null)
            acsAgl.text = (unitParameter.Agi - data.agi).ToString();

				if (rartyView != null)
						rartyView.Set (data);

				if (unitProxy != null) SetUnitImage ();

				SetImage ();
		}
		
		/// アクセサリーの装着・解除に合わせて外観を更新するためのメソッド
		protected virtual void ObserveAccessory ()
		{

				//装備しているアクセサリーを持ってくる
				if (AccessoryView.Length > 0) {
						// A slot is filled only when its id is nonzero, and the data is looked up
						// by that id in the user's accessory data.
						if (data.accessories_id != 0 && AccessoryView [0].gameObject.GetActive ()) {
								AccessoryView [0].Set (GameDataManager.Instance.userAccessoryData.Data [data.accessories_id]);
								AccessoryView [0].Observe ();
						} else {
								AccessoryView [0].SetNull ();
						}

						if (AccessoryView.Length > 1 && data.accessories_id_2 != 0 && AccessoryView [0].gameObject.GetActive ()) {
								AccessoryView [1].Set (GameDataManager.Instance.userAccessoryData.Data [data.accessories_id_2]);
								AccessoryView [1].Observe ();
						} else if (AccessoryView.Length > 1) {
								AccessoryView [1].SetNull ();
						}
				}
		}

		protected virtual void SetImage ()
		{
				if (jobView != null) {
						jobView.Set (data);
				}
		}


    public virtual void SetUnitImage()
    {
        string unit_id = string.Format("{0:D4}", data.unit_id);

        unitProxy.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64B512x512;

        UnitAssetPath unitAsset = new UnitAssetPath((int)data.unit_id, 0);
        string strPath = GMSingleton<GameManager>.Instance.IconLoader.GetUnitTanzakuBigAssetPath(unitAsset);

        StartCoroutine(LoadImage(strPath));
    }

    protected IEnumerator LoadImage(string path)
    {
        // The loading icon is created on first use and reused afterwards.
        if (unitLoadingIcon == null)
            unitLoadingIcon = unitProxy.MakeAssetLoadingObjDontDestroyAtNotActive(unitProxy.LoadUIsize, unitProxy.transform);
        else
            unitLoadingIcon.SetActive(true);


        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
        {
            while (!response.IsDone)
            {
                yield return null;
            }

            // 回避ローカルではネットワークのエラー
            if (response.Error == null)
            {
                RawImage tex = unitProxy.GetComponent<RawImage>();
                if (tex != null)
                {
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }
        
        unitLoadingIcon.SetActive(false);

    }

		//IDが無い場合
		private void NoUserUnitID (bool flag)
		{
				if (Name != null)
						Name.text = "0";

				if (Level != null)
						Level.text = "0";

				if (Exp != null)
						Exp.text = "0";

				if (Limit_over_num != null)
						Limit_over_num.text = "0";

				if (Hp != null)
						Hp.text = "0";

				if (Atk != null)
						Atk.text = "0";

				if (Agl != null)
						Agl.text = "0";

				if (rartyView != null)
						if (flag == false)
								rartyView.SetNoActive ();

				if (jobView != null) {
						jobView.Active (flag);
				}
		}

    /// <summary>
    /// Zero-pads to four digits, e.g. 42 gives "0042" and 12345 stays "12345"; a negative id gives
    /// "0001".
    /// </summary>
    public static string ConvertID(int id)
    {
        string result = "0001";
        if (id < 0) return result;
        if (id < 10)
        {
            result = "000" + id.ToString();
        }
        else if (id < 100)
        {
            result = "00" + id.ToString();
        }
        else if (id < 1000)
        {
            result = "0" + id.ToString();
        }
        else
        {
            result = id.ToString();
        }
        return result;
    }
}
