/*
 * Fills a unit status panel from a UserUnitData. The caller first passes the unit in with SetData
 * and then calls UpdateUnitStatus, which writes the name, level, stats, rarity, awakening, element
 * and quest point or buff displays in one pass. UpdateUnitStatus first rebuilds the accessory
 * trait table in traitValue, and the total-stat blocks read that table to pick their highlight
 * color. Unit, job and split images load from asset bundles in coroutines, each showing a loader
 * icon while it runs. Each frame, Update compares the unit's accessory and weapon ids with cached
 * ids and refreshes the equipment icon views only when they differ.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// ユニットのステータスを表示させる
/// </summary>
public class UnitStatusController : MonoBehaviourCustom
{
	/// <summary>
	/// Holds the large unit image. Its RawImage receives the texture loaded by LoadImage, and its
	/// GameObject is hidden when the unit id is 0.
	/// </summary>
	public UIAssetLoadController unitProxy;
	public AccessoryViewV2[] AccessoryView;			// アクセサリーのアイコンイメージ
	public WeaponIconController[] MainWeaponView;	// メイン武器のアイコンイメージ
	public WeaponIconController[] SubWeaponView;	// サブ武器のアイコンイメージ
	public UnityEngine.UI.Text NickName;			// ニックネーム表示
	public UnityEngine.UI.Text Name;				// ユニット名表示
	public UnityEngine.UI.Text Level;				// レベル表示
	public UnityEngine.UI.Text Exp;					// 経験値表示
	public UnityEngine.UI.Text Limit_over_num;		// 限界突破回数
	public UnityEngine.UI.Text Hp;					// HP表示
	public UnityEngine.UI.Text Atk;					// 攻撃力表示
	public UnityEngine.UI.Text Agl;					// 素早さ表示
	public UnityEngine.UI.Text acsHp;			// アクセサリ効果HP
	public UnityEngine.UI.Text acsAtk;			// アクセサリ効果ATK
	public UnityEngine.UI.Text acsAgl;			// アクセサリ効果AGI
	public UnityEngine.UI.Text TotalAtk;			// アクセサリ武器でのトータルATK
	public UnityEngine.UI.Text TotalHp;				// アクセサリ武器でのトータルHP
	public UnityEngine.UI.Text TotalAgi;			// アクセサリ武器でのトータルAGI
	public UnityEngine.UI.Text AwakeLvText;         // 覚醒レベル表示用
	public UnityEngine.UI.Text SynthesisValueText;  // 総合力表示用
	public UnityEngine.UI.Text BonusValueText;		// ボーナス表示
	public UnityEngine.UI.Text AddDmgText;			// クエストバフ攻撃バフ用
	public UnityEngine.UI.Text MinusDmgText;		// 被ダメージ減用
	public UnityEngine.UI.Text SynthesisAddText;    // 総合力増加分
	public UnityEngine.UI.Text TotalSynthesisValueText;    // 総合力増加分
	public UnityEngine.UI.Image ElementType;		// 属性画像
	public UnityEngine.UI.Image SkillBuff;			// スキルの攻撃、回復補助マーク表示
	public UnityEngine.UI.Image IconDetail;			// ユニット詳細
	public GameObject FavoriteIcon;                // お気に入りアイコン表示
    public Sprite AwakeSprite;						// 超覚醒用
    public GameObject AwakeIcon01;					// 覚醒アイコン表示用
	public GameObject AwakeIcon02;					// 超覚醒アイコン表示用
    public GameObject ElementBonus;					// ボーナスの属性無に請負ユニットが装備してるため有り
	public GameObject SynthesisExceedObj;			// バフが発動しているかどうかの物体  背景白にするためだけ
	public GameObject SynthesisBuff;				// 具体的な値 +X% -Y%だけ表示
	public GameObject BonusBalloon;					// ボーナス表示に付けてある吹き出し
	public GameObject GimmickBreak;					// ギミックブレイク有り表示
	private Texture2D accessory;					// アクセサリータイプのテクスチャ(0がなしなので、+1する)
	protected UserUnitData data;							// ユーザーデータセット
	public Animator UnitListAnim;						// ユニット一覧かどうかチェック
	private GameObject unitLoadingIcon;                 // ローダーアイコンのGameObject
	private GameObject jobLoadingIcon;                 // ローダーアイコンのGameObject
	/// <summary>
	/// The split-image load started by ImageCat, kept so that the next call can stop it before
	/// starting a new one.
	/// </summary>
	private IEnumerator cutImageIE;
	/// <summary>
	/// Created once by ImageCat and parented under UpTarget's grandparent. It only supplies the
	/// load size and the loader icon for the split image.
	/// </summary>
	private UIAssetLoadController unitSplitProxy; // ユニット画像の分割ローダー
	public UnityEngine.UI.Image UpTarget;           // UI_Load...UpTargetで上部分用
	public UnityEngine.UI.Image BottomTarget;       // UI_Load...BottomTargetで下部分用
	private GameObject unitSplitLoadingIcon; // ユニット画像用ローダーアイコンのGameObject
	/// <summary>
	/// Indexed directly by unitDM.use_element, so element values must be below this array's length
	/// (six by default).
	/// </summary>
	public Sprite[] Elements = new Sprite[6];          // 属性
	/// <summary>
	/// Elements 0, 1 and 2 are shown for use_debuff values 1, 2 and 11.
	/// </summary>
	public Sprite[] SkillBuffs = new Sprite[3];         // 補助系
	/// <summary>
	/// Indexed by rarity minus one, so rarity 1 uses element 0 and rarity 4 uses element 3.
	/// </summary>
	public Sprite[] IconDetailSprite = new Sprite[4];	// ユニット詳細画像
	public ImageNumChanger RarityBackFrame;				// レアリティ背景 
	public ImageNumChanger RarityJobFrame;				// レアリティ外枠
	/// <summary>
	/// SetRarity turns on the first rarity-many entries. For example, rarity 3 enables indices 0 to
	/// 2 and disables the rest.
	/// </summary>
	public GameObject[] RarityIcons;					// レアリティアイコン 
	public UIAssetLoadController JobBigIconImage;		// ジョブ画像
	public UIAssetLoadController JobMiniIconImage;		// ジョブミニ画像
	/// <summary>
	/// When true, SetJob loads the mini job texture into JobBigIconImage and starts no separate
	/// mini load.
	/// </summary>
	public bool isUnitChange;							// ユニットアルバム画面用
	/// <summary>
	/// When true, the per-frame equipment refresh waits until UnitListAnim's UnitListFlag bool is
	/// true.
	/// </summary>
	public bool isUnitList;								// ユニット管理画面用
	/// <summary>
	/// When set, points are computed for this quest's conditions and the element bonus and buff
	/// texts are filled in. When null, only the plain GetPoint total is shown.
	/// </summary>
	public QuestComprehensionClass QuestComprehensionData;
    /// <summary>
    /// Compared against the unit's gimmick-break traits to decide whether GimmickBreak is shown.
    /// </summary>
    public List<QuestGimmickClass> QuestGimmickList;
    /// <summary>
    /// The accessory and weapon ids seen on the last refresh. They start at 0, and Update compares
    /// them with data each frame so the icon views are rebuilt only on change.
    /// </summary>
    private long[] Accessory_ID = new long[2];
	private long[] MainWeapon_ID = new long[1];
	private long[] SubWeapon_ID = new long[2];
	/// <summary>
	/// Rebuilt on every SetAccessoryTraitData call from the traits that both accessories have
	/// unlocked.
	/// </summary>
	private List<int> accessoryTraitID = new List<int>();
	/// <summary>
	/// Maps enchant_id to a map from enchant_value1 to a summed amount. The total-stat blocks read
	/// key 0 as a flat amount and key 1 as a percentage of the base stat.
	/// </summary>
	Dictionary<int, Dictionary<int, int>> traitValue = new Dictionary<int, Dictionary<int, int>>();
	/// <summary>
	/// ユーザーデータセット
	/// </summary>
	public void SetData(UserUnitData Data)
	{
		// Only stores the reference; nothing is drawn until UpdateUnitStatus runs. Once this is
		// non-null, Update starts polling the equipment every frame.
		data = Data;
	}

	public UserUnitData GetData()
	{
		return data;
	}

	/// <summary>
	/// Requires SetData first, because data is dereferenced immediately.
	/// </summary>
	public virtual void UpdateUnitStatus()
	{
		if (null != FavoriteIcon)
		{
			FavoriteIcon.SetActive(data.id == Singleton<GameDataManager>.Instance.userData.FavoriteUnitId);
		}

		// Unit id 0 means an empty slot. The labels show "0", rarity, job, element, skill and
		// detail icons are hidden, and everything after this check is skipped.
		if (0 == data.id)
		{
			NoUserUnitID(false);
			if (null != unitProxy) unitProxy.gameObject.SetActive(false);
			return;
		}
		else
		{
			NoUserUnitID(true);
			if (null != unitProxy) unitProxy.gameObject.SetActive(true);
		}


		// Must run before the Total blocks below, which read traitValue.
		SetAccessoryTraitData();

		// These arrays match the id arrays' lengths. Slots whose id is 0 or less stay null and are
		// skipped when weapon stats are summed.
		UserWeaponData[] use_weapon = new UserWeaponData[data.main_weapon_ids.Length];
		UserWeaponData[] use_subWeapon = new UserWeaponData[data.sub_weapon_ids.Length];
		for (int i = 0; i < data.main_weapon_ids.Length; i++)
		{
			if (0 < data.main_weapon_ids[i])
			{
				use_weapon[i] = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[i]];
			}
		}
		for (int i = 0; i < data.sub_weapon_ids.Length; i++)
		{
			if (0 < data.sub_weapon_ids[i])
			{
				use_subWeapon[i] = Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[i]];
			}
		}

		// para holds the unit's final stats. The acs texts show para minus the unit's own hp, atk
		// and agi.
		UnitParameter para = ((int)data.unit_id).GetUnitParameter();

		if (null != Name) { Name.text = data.unitDM.name; }
		if (null != NickName) { NickName.text = data.unitDM.nickname; }
		if (null != Level) { Level.text = data.level.ToString(); }
		// Shows the remaining exp: the exp table entry keyed by the current level minus the
		// current exp. At or above max_lv it shows "0".
		if (null != Exp) { Exp.text = (data.level >= data.max_lv) ? "0" :
				(CacheManager.UnitExpMasterData[data.level.ToString()].exp - data.exp).ToString(); }
		if (null != Limit_over_num) { Limit_over_num.text = data.limit_over_num.ToString(); }
		if (null != Hp) { Hp.text = data.hp.ToString(); }
		if (null != Atk) { Atk.text = data.atk.ToString(); }
		if (null != Agl) { Agl.text = data.agi.ToString(); }
		if (null != acsHp) { acsHp.text = (para.HP - data.hp).ToString(); }
		if (null != acsAtk) { acsAtk.text = (para.Atk - data.atk).ToString(); }
		if (null != acsAgl) { acsAgl.text = (para.Agi - data.agi).ToString(); }

		// The text always shows para.HP. The color stays white unless accessory traits or, failing
		// those, equipped weapons change HP, with one color for a positive change and another for
		// a negative one.
		if (null != TotalHp)
		{
			TotalHp.text = para.HP.ToString();
			TotalHp.color = Color.white;

			// Sums the flat trait amount and the percentage trait applied to base HP. For example,
			// a flat 50 plus a key-1 value of 10 with hp 2000 gives 50 + 10*2000/100 = 250, so the
			// positive color is used.
			int valueHp = 0;
			if (traitValue.ContainsKey((int)EnchantExtensions.EnchantType.AffectingHp))
			{
				if (traitValue[(int)EnchantExtensions.EnchantType.AffectingHp].ContainsKey(0))
				{
					valueHp = traitValue[(int)EnchantExtensions.EnchantType.AffectingHp][0];
				}
				if (traitValue[(int)EnchantExtensions.EnchantType.AffectingHp].ContainsKey(1))
				{
					valueHp += (int)((float)traitValue[(int)EnchantExtensions.EnchantType.AffectingHp][1] * data.hp / 100.0f);
				}

				if (0 != valueHp)
					TotalHp.color = (valueHp > 0) ? new Color32(255, 200, 23, 255) : new Color32(60, 140, 255, 255);
			}

			// Weapons are only checked when the trait sum is 0, including when traits cancel out,
			// so a trait-based color always takes precedence over a weapon-based one.
			if (0 == valueHp)
			{
				int weaponHp = 0;
				for (int i = 0; i < use_weapon.Length; i++)
				{
					if (null != use_weapon[i])
						weaponHp += use_weapon[i].weapon_id.GetWeaponParameter(use_weapon[i].level, use_weapon[i].awakening).HP;
				}
				for (int i = 0; i < use_subWeapon.Length; i++)
				{
					if (null != use_subWeapon[i])
						weaponHp += use_subWeapon[i].weapon_id.GetWeaponParameter(use_subWeapon[i].level, use_subWeapon[i].awakening).HP;
				}

				if (0 != weaponHp)
					TotalHp.color = (weaponHp > 0) ? new Color32(255, 200, 23, 255) : new Color32(60, 140, 255, 255);
			}
		}
		// Same flat-plus-percentage rule as HP, applied to base atk, with the same fallback to the
		// summed weapon Atk.
		if (null != TotalAtk)
		{
			TotalAtk.text = para.Atk.ToString();
			TotalAtk.color = Color.white;

			int valueAtk = 0;
			if (traitValue.ContainsKey((int)EnchantExtensions.EnchantType.AffectingAtk))
			{
				if (traitValue[(int)EnchantExtensions.EnchantType.AffectingAtk].ContainsKey(0))
				{
					valueAtk = traitValue[(int)EnchantExtensions.EnchantType.AffectingAtk][0];
				}
				if (traitValue[(int)EnchantExtensions.EnchantType.AffectingAtk].ContainsKey(1))
				{
					valueAtk += (int)((float)traitValue[(int)EnchantExtensions.EnchantType.AffectingAtk][1] * data.atk / 100.0f);
				}

				if (0 != valueAtk)
					TotalAtk.color = (valueAtk > 0) ? new Color32(255, 200, 23, 255) : new Color32(60, 140, 255, 255);
			}

			if (0 == valueAtk)
			{
				int weaponAtk = 0;
				for (int i = 0; i < use_weapon.Length; i++)
				{
					if (null != use_weapon[i])
						weaponAtk += use_weapon[i].weapon_id.GetWeaponParameter(use_weapon[i].level, use_weapon[i].awakening).Atk;
				}
				for (int i = 0; i < use_subWeapon.Length; i++)
				{
					if (null != use_subWeapon[i])
						weaponAtk += use_subWeapon[i].weapon_id.GetWeaponParameter(use_subWeapon[i].level, use_subWeapon[i].awakening).Atk;
				}

				if (0 != weaponAtk)
					TotalAtk.color = (weaponAtk > 0) ? new Color32(255, 200, 23, 255) : new Color32(60, 140, 255, 255);
			}
		}
		// Same rule again for agility, with the percentage taken of data.agi and the fallback to
		// the summed weapon Agi.
		if (null != TotalAgi)
		{
			TotalAgi.text = para.Agi.ToString();
			TotalAgi.color = Color.white;

			int valueAgi = 0;
			if (traitValue.ContainsKey((int)EnchantExtensions.EnchantType.AffectingAgi))
			{
				if (traitValue[(int)EnchantExtensions.EnchantType.AffectingAgi].ContainsKey(0))
				{
					valueAgi = traitValue[(int)EnchantExtensions.EnchantType.AffectingAgi][0];
				}
				if (traitValue[(int)EnchantExtensions.EnchantType.AffectingAgi].ContainsKey(1))
				{
					valueAgi += (int)((float)traitValue[(int)EnchantExtensions.EnchantType.AffectingAgi][1] * data.agi / 100.0f);
				}

				if (0 != valueAgi)
					TotalAgi.color = (valueAgi > 0) ? new Color32(255, 200, 23, 255) : new Color32(60, 140, 255, 255);
			}

			if (0 == valueAgi)
			{
				int weaponAgi = 0;
				for (int i = 0; i < use_weapon.Length; i++)
				{
					if (null != use_weapon[i])
						weaponAgi += use_weapon[i].weapon_id.GetWeaponParameter(use_weapon[i].level, use_weapon[i].awakening).Agi;
				}
				for (int i = 0; i < use_subWeapon.Length; i++)
				{
					if (null != use_subWeapon[i])
						weaponAgi += use_subWeapon[i].weapon_id.GetWeaponParameter(use_subWeapon[i].level, use_subWeapon[i].awakening).Agi;
				}

				if (0 != weaponAgi)
					TotalAgi.color = (weaponAgi > 0) ? new Color32(255, 200, 23, 255) : new Color32(60, 140, 255, 255);
			}
		}

		// Handles three states. With no awakening, both icons and the level text are hidden. With
		// a super awakening (super_awakening_flag 1), only the second icon shows. Otherwise the
		// first icon shows with the awake number. AwakeIcon01 and AwakeIcon02 must be assigned
		// whenever AwakeLvText is.
		if (AwakeLvText != null)
		{
			if (data.awake == 0)
			{
				AwakeIcon01.SetActive(false);
				AwakeIcon02.SetActive(false);
				AwakeLvText.gameObject.SetActive(false);
			}
			else if (data.AwakeDM.super_awakening_flag == 1)
			{
				AwakeIcon01.SetActive(false);
				AwakeIcon02.SetActive(true);
				AwakeLvText.gameObject.SetActive(false);
			}
			else
			{
				AwakeIcon01.SetActive(true);
				AwakeIcon02.SetActive(false);
				AwakeLvText.gameObject.SetActive(true);
				AwakeLvText.text = data.awake.ToString();
			}
		}

		SetRarity(data);         // レアリティのセット

		// The unit image is only loaded when a holder exists.
		if (unitProxy != null) SetUnitImage(); // ユニット画像

		SetImage();

		if (null != RarityBackFrame)
		{
			RarityBackFrame.Observe(data);                     // 枠の色変更
		}

		if (null != RarityJobFrame)
		{
			RarityJobFrame.Observe(data);                      // レアリティジョブ
		}

		if (ElementType != null) ElementType.sprite = Elements[data.unitDM.use_element];   // 属性のセット

		// Any use_debuff value other than 1, 2 or 11 hides the mark. For the matching values the
		// mark is already active, because NoUserUnitID(true) ran above.
		if (SkillBuff != null)
		{
			if (data.unitDM.use_debuff == 1)
			{
				SkillBuff.sprite = SkillBuffs[0];
			}
			else if (data.unitDM.use_debuff == 2)
			{
				SkillBuff.sprite = SkillBuffs[1];
			}
			else if (data.unitDM.use_debuff == 11)
			{
				SkillBuff.sprite = SkillBuffs[2];
			}
			else
			{
				SkillBuff.gameObject.SetActive(false);
			}
		}

		// 通常時のレアリティ画像設定
		if (IconDetail != null)
		{
			// 超覚醒画像
			if (
					CacheManager.UnitAwakeningMasterData.ContainsKey(data.unitDM.id.ToString()) &&
					CacheManager.UnitAwakeningMasterData[data.unitDM.id.ToString()].ContainsKey(data.awake.ToString()) &&
					CacheManager.UnitAwakeningMasterData[data.unitDM.id.ToString()][data.awake.ToString()].super_awakening_flag == 1)
			{
				// Reached only when the awakening table has an entry for both this unit and this
				// awake level with super_awakening_flag 1. Missing keys fall through to the rarity
				// sprite instead of being read.
				IconDetail.sprite = AwakeSprite;
			}
			else
			{
				IconDetail.sprite = IconDetailSprite[data.unitDM.rarity - 1];
			}
		}

		// valueC is the unit's point total, valueP the bonus shown as text, and valueB the element
		// bonus added into the displayed total. valueB stays 0 without quest data.
		int valueP = 0;
		int valueC = 0;
		int valueB = 0;

		// Starts hidden, then shows the marker on the first match. A match needs a quest gimmick
		// whose category equals the outer key, whose gimmick_value1 equals the inner key, and
		// whose level is no higher than the trait's enchant_value3. The isBreak flags carry that
		// first match out of all three loops.
		if (null != QuestGimmickList && null != GimmickBreak)
        {
            GimmickBreak.SetActive(false);
			Dictionary<int, Dictionary<int, EnchantMasterDataModel>> gimmickTraitsData = data.unitDM.id.GetGimmickBreakTraits();
            foreach (KeyValuePair<int, Dictionary<int, EnchantMasterDataModel>> pair in gimmickTraitsData)
            {
                bool isBreak = false;
                foreach (KeyValuePair<int, EnchantMasterDataModel> pair2 in pair.Value)
                {
                    foreach (QuestGimmickClass vo in QuestGimmickList)
                    {
                        if (CacheManager.GimmickMasterData[vo.id.ToString()].gimmick_category_id != pair.Key ||
                            CacheManager.GimmickMasterData[vo.id.ToString()].gimmick_value1 != pair2.Key ||
                            pair2.Value.enchant_value3 < vo.level)
                        {
                            continue;
                        }
                        GimmickBreak.SetActive(true);
                        isBreak = true;
                        break;
                    }
                    if (isBreak)
                    {
                        break;
                    }
                }
                if (isBreak)
                {
                    break;
                }
            }
        }
        if (QuestComprehensionData != null)
		{
			// Both calls receive the same quest parameters. valueC becomes the shown total, and
			// valueP becomes the enchant-driven increase.
			valueC = data.GetPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
			valueP = data.GetEnchantUpPoint(QuestComprehensionData.quest_type, QuestComprehensionData.event_type, QuestComprehensionData.enchant_value_2, QuestComprehensionData.enchant_value_3, ComprehensiveExtensions.PointOption.ALL);
            // A matching element adds bonus_value to both the shown bonus and the total. For
            // example, valueC 500, valueP 30 and bonus 20 show a bonus of 50 and a total of 520.
            if (QuestComprehensionData.element_ids != null && QuestComprehensionData.element_ids.Contains(data.unitDM.use_element))
            {
                valueP += QuestComprehensionData.bonus_value;
                valueB = QuestComprehensionData.bonus_value;
            }
            if (valueP != 0)
            {
                if (ElementBonus != null)
                {
                    ElementBonus.SetActive(true);
                }
                if (BonusValueText != null)
                {
                    BonusValueText.text = valueP.ToString();
                }
            }
            else if (ElementBonus != null)
            {
                ElementBonus.SetActive(false);
            }

            // BonusBalloon must be assigned whenever SynthesisAddText is, because it is toggled
            // here without a null check.
            if (SynthesisAddText != null)
            {
                SynthesisAddText.gameObject.SetActive(true);
                if (valueP == 0)
                {
                    SynthesisAddText.text = string.Empty;
                    BonusBalloon.SetActive(false);
                }
                else
                {
                    // For a positive bonus of 50 this produces "(+50)".
                    string prefix = (valueP >= 0) ? "+" : "-";
                    SynthesisAddText.text = "(" + prefix + valueP.ToString() + ")";

                    BonusBalloon.SetActive(true);
                }
            }

			if (SynthesisValueText != null)
			{
				SynthesisValueText.text = (valueC + valueB).ToString();
			}

			if (SynthesisBuff != null && AddDmgText != null && MinusDmgText != null)
			{
				// The buff stays hidden when required_light is 0 or when the total (valueC +
				// valueB) is below it.
				if ((QuestComprehensionData.required_light > (valueC + valueB)) || (QuestComprehensionData.required_light == 0))
				{
					SynthesisBuff.SetActive(false);
				}
				else
				{
					// Only the part of the total above minnimum_light feeds the buff calculation.
					// value[0] drives the attack text and value[1] the damage-reduction text.
					float[] value = ComprehensiveExtensions.GetBuff((valueC + valueB) - QuestComprehensionData.minnimum_light, QuestComprehensionData.light_base_coefficient, QuestComprehensionData.light_atk_enchant_value, QuestComprehensionData.light_def_enchant_value, ComprehensiveExtensions.Pow(QuestComprehensionData.light_curve_coefficient, QuestComprehensionData.minnimum_light));

					float atk = ComprehensiveExtensions.ToRoundDownF(value[0], 1);
					float def = ComprehensiveExtensions.ToRoundDownF(value[1], 1);

					// A positive value gets an explicit "+", a negative value already carries its
					// sign, and zero shows "-%".
					if (atk > 0.0f)
					{
						AddDmgText.text = "+" + atk.ToString() + "%";
					}
					else if (atk < 0.0f)
					{
						AddDmgText.text = atk.ToString() + "%";
					}
					else
					{
						AddDmgText.text = "-%";
					}

					if (def > 0.0f)
					{
						MinusDmgText.text = "+" + def.ToString() + "%";
					}
					else if (def < 0.0f)
					{
						MinusDmgText.text = def.ToString() + "%";
					}
					else
					{
						MinusDmgText.text = "-%";
					}

					// The buff group is hidden if both rounded values are zero, even though the
					// threshold was met.
					if (atk == 0.0f && def == 0.0f)
					{
						SynthesisBuff.SetActive(false);
					}
					else
					{
						SynthesisBuff.SetActive(true);
					}
				}

			}

			// バフ発動中のオブジェクトを表示
			if (SynthesisExceedObj != null)
			{
				// Uses the inverse of the hide condition above, so this background is on exactly
				// when the threshold is set and reached.
				if ((QuestComprehensionData.required_light <= (valueC + valueB)) && (QuestComprehensionData.required_light != 0))
				{
					SynthesisExceedObj.SetActive(true);
				}
				else
				{
					SynthesisExceedObj.SetActive(false);
				}
			}

		}
		else
		{
			// Without quest data, the no-argument GetPoint is used and valueB stays 0, so both
			// total texts show valueC.
			valueC = data.GetPoint();
			if (null != SynthesisValueText)
			{
				SynthesisValueText.text = valueC.ToString();
			}
		}

		// Shows the same sum as SynthesisValueText on the quest path.
		if (null != TotalSynthesisValueText)
		{
			TotalSynthesisValueText.text = (valueC + valueB).ToString();
		}

	}

	/// <summary>
	/// Collects the trait ids unlocked on both accessory slots. magicN counts when upgradeNum is at
	/// least N and its id is nonzero, so upgradeNum 3 contributes magic1 through magic3. Traits
	/// with a requirement_id are skipped, and the rest are summed per enchant_id and
	/// enchant_value1.
	/// </summary>
	private void SetAccessoryTraitData()
	{
		accessoryTraitID.Clear();
		traitValue.Clear();

		if (0 < data.accessories_id)
		{
			UserAccessoryData acs = Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id];

			if (1 <= acs.upgradeNum && 0 != acs.accessoryDM.magic1)
				accessoryTraitID.Add(acs.accessoryDM.magic1);
			if (2 <= acs.upgradeNum && 0 != acs.accessoryDM.magic2)
				accessoryTraitID.Add(acs.accessoryDM.magic2);
			if (3 <= acs.upgradeNum && 0 != acs.accessoryDM.magic3)
				accessoryTraitID.Add(acs.accessoryDM.magic3);
			if (4 <= acs.upgradeNum && 0 != acs.accessoryDM.magic4)
				accessoryTraitID.Add(acs.accessoryDM.magic4);
			if (5 <= acs.upgradeNum && 0 != acs.accessoryDM.magic5)
				accessoryTraitID.Add(acs.accessoryDM.magic5);
		}
		if (0 < data.accessories_id_2)
		{
			UserAccessoryData acs = Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id_2];

			if (1 <= acs.upgradeNum && 0 != acs.accessoryDM.magic1)
				accessoryTraitID.Add(acs.accessoryDM.magic1);
			if (2 <= acs.upgradeNum && 0 != acs.accessoryDM.magic2)
				accessoryTraitID.Add(acs.accessoryDM.magic2);
			if (3 <= acs.upgradeNum && 0 != acs.accessoryDM.magic3)
				accessoryTraitID.Add(acs.accessoryDM.magic3);
			if (4 <= acs.upgradeNum && 0 != acs.accessoryDM.magic4)
				accessoryTraitID.Add(acs.accessoryDM.magic4);
			if (5 <= acs.upgradeNum && 0 != acs.accessoryDM.magic5)
				accessoryTraitID.Add(acs.accessoryDM.magic5);
		}

		// Every collected id must exist in the enchant master cache, because it is read by
		// indexer.
		foreach (int ID in accessoryTraitID)
		{
			EnchantMasterDataModel enc = CacheManager.EnchantMasterData[ID.ToString()];
			// 具体的な効果値
			if (0 != enc.requirement_id)
				continue;

			if (!traitValue.ContainsKey(enc.enchant_id))
			{
				Dictionary<int,int> each = new Dictionary<int, int>();
				each.Add(enc.enchant_value1, enc.enchant_value2);

				traitValue.Add(enc.enchant_id, each);
			}
			else
			{
				if (!traitValue[enc.enchant_id].ContainsKey(enc.enchant_value1))
				{
					traitValue[enc.enchant_id].Add(enc.enchant_value1, enc.enchant_value2);
				}
				else
				{
					// A repeated key 0 adds its value as is. A repeated nonzero key adds value2
					// minus 100. For example, two key-1 traits of 110 store 110 and then 110 + 10
					// = 120.
					int eid = (enc.enchant_value1 == 0) ? enc.enchant_value2 : enc.enchant_value2 - 100;
					traitValue[enc.enchant_id][enc.enchant_value1] += eid;
				}
			}	
		}
	}

	/// <summary>
	/// アクセサリー枠にユーザーデータweaponを渡す
	/// </summary>
	protected virtual void ObserveAccessory()
	{
		// Pushes both accessory slots into their views, or clears a view with SetNull when its id
		// is 0. A non-empty AccessoryView must hold at least two views.
		if (AccessoryView.Length > 0)
		{
			if (data.accessories_id != 0 && this.AccessoryView[0].gameObject.GetActive())
			{
				AccessoryView[0].Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id]);
				AccessoryView[0].Observe();
			}
			else
			{
				AccessoryView[0].SetNull();
			}
			if (data.accessories_id_2 != 0 && this.AccessoryView[0].gameObject.GetActive())
			{
				AccessoryView[1].Set(Singleton<GameDataManager>.Instance.userAccessoryData.Data[data.accessories_id_2]);
				AccessoryView[1].Observe();
			}
			else
			{
				AccessoryView[1].SetNull();
			}
		}
	}

	/// <summary>
	/// 武器枠にユーザーデータweaponを渡す
	/// </summary>
	private void ObserveWeapon()
	{
		// Index i walks data's id arrays and reads the view at the same index, so each view array
		// must be at least as long as its id array. Null views are skipped. SetNull resets the
		// icon before SetAll fills it with master and user weapon data.
		if (MainWeaponView.Length > 0)
		{
			for (int i = 0; i < data.main_weapon_ids.Length; i++)
			{
				if (MainWeaponView[i] == null)
				{
					continue;
				}

				if (data.main_weapon_ids[i] != 0)
				{
					MainWeaponView[i].SetNull();
					MainWeaponView[i].SetAll(
							CacheManager.WeaponMasterData[Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[i]].weapon_id.ToString()],
						Singleton<GameDataManager>.Instance.userWeaponData.Data[data.main_weapon_ids[i]], false, false, true);
					MainWeaponView[i].UpdateColor((null), false);
				}
				else
				{
					MainWeaponView[i].SetNull();
				}
			}
		}

		if (SubWeaponView.Length > 0)
		{
			for (int i = 0; i < data.sub_weapon_ids.Length; i++)
			{
				if (SubWeaponView[i] == null)
				{
					continue;
				}
				if (data.sub_weapon_ids[i] != 0)
				{
					SubWeaponView[i].SetNull();
					SubWeaponView[i].SetAll(
							CacheManager.WeaponMasterData[Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[i]].weapon_id.ToString()],
						Singleton<GameDataManager>.Instance.userWeaponData.Data[data.sub_weapon_ids[i]], false, false, true);
					SubWeaponView[i].UpdateColor((null), false);
				}
				else
				{
					SubWeaponView[i].SetNull();
				}
			}
		}
	}

	/// <summary>
	/// ユニットのイメージを表示
	/// </summary>
	public virtual void SetUnitImage()
	{
		string path_unit = string.Format("{0:D4}", data.unit_id);
		// The large unit image uses this loader size for its loader icon.
		unitProxy.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64B512x512;
		UnitAssetPath unit = new UnitAssetPath((int)data.unit_id, data.skin_id);
		// The bundle path comes from the icon loader, built from the unit id and skin id.
		string tanzaku = GMSingleton<GameManager>.Instance.IconLoader.GetUnitTanzakuBigAssetPath(unit);

		// Coroutines started by name can be stopped by the same name, so any earlier LoadImage is
		// cancelled before the new one starts.
		StopCoroutine("LoadImage");
		StartCoroutine("LoadImage", tanzaku);

	}

	protected IEnumerator LoadImage(string path)
	{
		// Clears the old texture so the previous unit is not shown while the new one loads.
		RawImage tex = unitProxy.GetComponent<RawImage>();
		tex.texture = null;

		if (unitLoadingIcon != null)
		{
			Destroy(unitLoadingIcon);
		}
		// Destroys any earlier loader icon before creating a new one under unitProxy.
		unitLoadingIcon = unitProxy.MakeAssetLoadingObjDontDestroyAtNotActive(unitProxy.LoadUIsize, unitProxy.transform, null);

		// The response is disposed when the block ends. On an error the image stays empty, but the
		// loader is still removed.
		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
		{
			while (!response.IsDone)
			{
				yield return null;
			}
			if (response.Error == null)
			{
				if (tex != null) tex.texture = response.AssetBundle as Texture2D;
			}
		}

		unitProxy.DestroyAssetLoadParentObj();
		yield break;
	}

	/// <summary>
	/// ユニット未設定時の表示
	/// </summary>
	private void NoUserUnitID(bool flag)
	{
		// Texts are reset to "0" in both cases. Rarity stars are hidden only when flag is false,
		// and the other icons follow flag. RarityBackFrame receives null here, and
		// UpdateUnitStatus re-observes it with the real data later.
		if (null != Name) { Name.text = "0"; }
		if (null != Level) { Level.text = "0"; }
		if (null != Exp) { Exp.text = "0"; }
		if (null != Limit_over_num) { Limit_over_num.text = "0"; }
		if (null != Hp) { Hp.text = "0"; }
		if (null != Atk) { Atk.text = "0"; }
		if (null != Agl) { Agl.text = "0"; }

		if (!flag) 	SetNoActiveRarity();

		if (null != RarityJobFrame) RarityJobFrame.gameObject.SetActive(flag);
		if (null != ElementType) ElementType.gameObject.SetActive(flag);
		if (null != SkillBuff) SkillBuff.gameObject.SetActive(flag);
		if (null != IconDetail) IconDetail.gameObject.SetActive(flag);
		if (null != RarityBackFrame) RarityBackFrame.Observe(null);

		ActiveJob(flag);
	}

	/// <summary>
	/// Zero-pads to four digits. For example, 7 becomes "0007", 42 becomes "0042" and 0 becomes
	/// "0000". Values of 1000 or more are unchanged, and negative values return "0001".
	/// </summary>
	public static string ConvertID(int id)
	{
		string txt = "0001";
		if (id < 0)
		{
			return txt;
		}
		if (id < 10)
		{
			txt = "000" + id.ToString();
		}
		else if (id < 100)
		{
			txt = "00" + id.ToString();
		}
		else if (id < 1000)
		{
			txt = "0" + id.ToString();
		}
		else
		{
			txt = id.ToString();
		}

		return txt;
	}


	/// <summary>
	/// Does nothing without UpTarget. On first use it creates a loader holder with its icon, then
	/// shows the icon and restarts the split load, so only the latest request runs.
	/// </summary>
	void ImageCat(string FilePath)
	{
		if (null == UpTarget) return;

		if (unitSplitLoadingIcon == null)
		{
			GameObject go = new GameObject("Load");
			unitSplitProxy = go.AddComponent<UIAssetLoadController>();
			unitSplitProxy.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64B256x512;

			go.transform.SetParent(UpTarget.transform.parent.parent);
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			unitSplitLoadingIcon = unitSplitProxy.MakeAssetLoadingObjDontDestroyAtNotActive(unitSplitProxy.LoadUIsize, go.transform, null);
		}
		unitSplitLoadingIcon.SetActive(true);

		if (null != cutImageIE)
		{
			StopCoroutine(cutImageIE);
		}

		// The end action hides the loader icon once the load finishes, whether or not it
		// succeeded.
		cutImageIE = LoadCoroutine(FilePath, false, delegate ()
		{
			unitSplitLoadingIcon.SetActive(false);
		});
		StartCoroutine(cutImageIE);
	}

	private IEnumerator LoadCoroutine(string filePath, bool isAlpha, System.Action endAction)
	{
		// Both halves stay hidden until SetCutImage re-enables them, so a failed load leaves them
		// hidden.
		UpTarget.enabled = false;
		BottomTarget.enabled = false;

		using (NetworkManager.NetworkResponse nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true))
		{
			while (!nr.IsDone)
			{
				yield return 0;
			}
			if (nr.Error == null)
			{
				SetCutImage(nr.AssetBundle as Texture2D);
			}
		}

		if (endAction != null)
		{
			endAction();
		}

		yield break;
	}

	/// <summary>
	/// 絵を表示させます
	/// </summary>
	/// <param name="asset"></param>
	private void SetCutImage(Texture2D asset)
	{
		if (null == BottomTarget) return;

		// The left half of the texture becomes the upper sprite, pivoted at bottom centre. The
		// right half becomes the lower sprite, pivoted at top centre. A 512×1024 texture yields
		// two 256×1024 sprites.
		Sprite sp_a = Sprite.Create(asset, new Rect(0, 0, asset.width / 2, asset.height), new Vector2(0.5f, 0.0f));
		Sprite sp_b = Sprite.Create(asset, new Rect(asset.width / 2, 0, asset.width / 2, asset.height), new Vector2(0.5f, 1.0f));


		// Destroys the sprites made by the previous call so that repeated loads do not accumulate
		// sprite objects.
		if (UpTarget.sprite != null) Destroy(UpTarget.sprite);
		if (BottomTarget.sprite != null) Destroy(BottomTarget.sprite);

		UpTarget.sprite = sp_a;
		BottomTarget.sprite = sp_b;

		UpTarget.enabled = true;
		BottomTarget.enabled = true;
	}

	protected void SetImage()
	{
		SetJob(data);  // ジョブのセット
	}

	/// <summary>
	/// Polls every frame. It does nothing until SetData has supplied data, then keeps the favorite
	/// icon and equipment views in step.
	/// </summary>
	void Update()
	{
		if (data == null)
		{
			return;
		}

		if (FavoriteIcon != null)
		{
			FavoriteIcon.SetActive(data.id == Singleton<GameDataManager>.Instance.userData.FavoriteUnitId);
		}

		observeAccessory();
		observeWreapon();//武器の確認
	}

	/// <summary>
	/// アクセサリー枠管理
	/// </summary>
	private void observeAccessory()
	{
		// Calls ObserveAccessory only when the id pair differs from the cached pair. If either
		// view is inactive, the method returns before updating the cache, so the check repeats
		// next frame. While both ids stay at 0, the views are cleared every frame.
		if (isUnitList)
		{
			if (UnitListAnim == null || !UnitListAnim.GetBool("UnitListFlag"))
			{
				return;
			}
		}

		//アクセサリーに前回取得したIdと代わってなかったらリターン
		if (AccessoryView.Length <= 0)
		{
			return;
		}
		if (!this.AccessoryView[0].gameObject.GetActive())
		{
			return;
		}
		if (!this.AccessoryView[1].gameObject.GetActive())
		{
			return;
		}
		if (Accessory_ID[0] == data.accessories_id && Accessory_ID[1] == data.accessories_id_2)
		{
			if (data.accessories_id == 0 && data.accessories_id_2 == 0)
			{
				AccessoryView[0].SetNull();
				AccessoryView[1].SetNull();
			}
			return;
		}
		Accessory_ID[0] = data.accessories_id;
		Accessory_ID[1] = data.accessories_id_2;
		ObserveAccessory();
	}

	/// <summary>
	/// 武器枠管理
	/// </summary>
	private void observeWreapon()
	{
		// Any non-null inactive view causes an early return without touching the cache. Otherwise
		// the cached ids are overwritten for every view index, and if any differed, ObserveWeapon
		// rebuilds all views. Loops run over the view lengths, so MainWeapon_ID, SubWeapon_ID and
		// data's id arrays must each be at least as long as the matching view array.
		if (isUnitList)
		{
			if (UnitListAnim == null || !UnitListAnim.GetBool("UnitListFlag"))
			{
				return;
			}
		}

		//武器枠に前回取得したIdと代わってなかったらリターン
		if (MainWeaponView.Length <= 0)
		{
			return;
		}
		if (SubWeaponView.Length <= 0)
		{
			return;
		}
		for (int i = 0; i < MainWeaponView.Length; i++)
		{
			if (MainWeaponView[i] == null)
			{
				continue;
			}

			if (!this.MainWeaponView[i].gameObject.GetActive())
			{
				return;
			}
		}
		for (int i = 0; i < SubWeaponView.Length; i++)
		{
			if (SubWeaponView[i] == null)
			{
				continue;
			}

			if (!this.SubWeaponView[i].gameObject.GetActive())
			{
				return;
			}
		}
		bool mainWeaponFlag = false;
		bool subWeaponFlag = false;

		for (int i = 0; i < MainWeaponView.Length; i++)
		{
			if (MainWeapon_ID[i] != data.main_weapon_ids[i])
			{
				if (!mainWeaponFlag)
				{
					mainWeaponFlag = true;
				}
			}
			MainWeapon_ID[i] = data.main_weapon_ids[i];
		}

		for (int i = 0; i < SubWeaponView.Length; i++)
		{
			if (SubWeapon_ID[i] != data.sub_weapon_ids[i])
			{
				if (!subWeaponFlag)
				{
					subWeaponFlag = true;
				}
			}
			SubWeapon_ID[i] = data.sub_weapon_ids[i];
		}

		if (mainWeaponFlag || subWeaponFlag)
		{
			ObserveWeapon();
		}
	}

	/// <summary>
	/// レアリティ星のセット
	/// </summary>
	public void SetRarity(UserUnitData Data)
	{
		// A star is on when rarity exceeds its index. For example, rarity 4 with five icons lights
		// indices 0 to 3.
		for (int i = 0; i < RarityIcons.Length; i++)
		{
			RarityIcons[i].SetActive((Data.unitDM.rarity) > i);
		}
	}

	public void SetNoActiveRarity()
	{
		for (int i = 0; i < RarityIcons.Length; i++)
		{
			RarityIcons[i].SetActive(false);
		}
	}

	/// <summary>
	/// ジョブのアイコンをセットする
	/// </summary>
	public void SetJob(UserUnitData data)
	{
		// The job id is zero-padded to four digits, so job 12 gives "jo0012" in the paths below.
		string path_job = string.Format("{0:D4}", data.unitDM.job_id);
		if (JobBigIconImage != null)
		{
			JobBigIconImage.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
			// With isUnitChange, the mini texture is loaded into the big image and the mini loader
			// is not started.
			StopCoroutine("LoadJobImage");
            if (!isUnitChange)
            {
                StopCoroutine("LoadJobImage");
                StopCoroutine("LoadJobMiniImage");
                StartCoroutine("LoadJobImage", "/Image/icon/job_medium/jo" + path_job + "_medium_tex");
                StartCoroutine("LoadJobMiniImage", "/Image/icon/job_mini/jo" + path_job + "_mini_tex");
            }
			else
			{
                StopCoroutine("LoadJobImage");
                StartCoroutine("LoadJobImage", "/Image/icon/job_mini/jo" + path_job + "_mini_tex");
            }
		}
	}
	/// <summary>
	/// ジョブ画像のロード
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	IEnumerator LoadJobImage(string path)
	{
		if (JobBigIconImage == null)
		{
			yield break;
		}

		// The loader icon is created on first use and only reshown afterwards.
		if (jobLoadingIcon == null)
		{
			jobLoadingIcon = JobBigIconImage.MakeAssetLoadingObjDontDestroyAtNotActive(JobBigIconImage.LoadUIsize, JobBigIconImage.transform, null);
		}
		else
		{
			jobLoadingIcon.SetActive(true);
		}

		RawImage tex = JobBigIconImage.GetComponent<RawImage>();
		// The image stays hidden until a texture arrives, and on an error it remains hidden.
		tex.enabled = false;

		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
		{
			while (!response.IsDone)
			{
				yield return null;
			}
			if (response.Error == null)
			{
				if (tex != null) tex.texture = response.AssetBundle as Texture2D;
				tex.enabled = true;
			}
		}

		jobLoadingIcon.SetActive(false);
	}

	/// <summary>
	/// ジョブミニ画像のロード
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	IEnumerator LoadJobMiniImage(string path)
	{
		if (JobMiniIconImage == null)
		{
			yield break;
		}

		// Uses the same jobLoadingIcon field as LoadJobImage, so whichever coroutine runs first
		// creates the icon under its own image.
		if (jobLoadingIcon == null)
		{
			jobLoadingIcon = JobMiniIconImage.MakeAssetLoadingObjDontDestroyAtNotActive(JobMiniIconImage.LoadUIsize, JobMiniIconImage.transform, null);
		}
		else
		{
			jobLoadingIcon.SetActive(true);
		}

		RawImage tex = JobMiniIconImage.GetComponent<RawImage>();
		tex.enabled = false;

		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true))
		{
			while (!response.IsDone)
			{
				yield return null;
			}
			if (response.Error == null)
			{
				if (tex != null) tex.texture = response.AssetBundle as Texture2D;
				tex.enabled = true;
			}
		}

		jobLoadingIcon.SetActive(false);
	}

	/// <summary>
	/// Toggles only the big job image, and only when that object has a RawImage.
	/// </summary>
	public void ActiveJob(bool flag)
	{
		if (JobBigIconImage != null && JobBigIconImage.gameObject.GetComponent<RawImage>() != null)
		{
			JobBigIconImage.gameObject.SetActive(flag);
		}
	}
}
