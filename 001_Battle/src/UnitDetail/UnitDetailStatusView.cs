/*
 * Builds a unit detail screen from a Request that holds one unit and two accessory slots. It shows
 * level, experience, stats, maximum level and backstory, and recomputes the stats from the unit's
 * ability traits and accessory magic. SetData stores the request and passes the unit to the base
 * view. UpdateUnitStatus then calls GetUnitParameter, which gathers trait ids through GetTraitIDs
 * and looks each one up in the enchant master data. Accessory slots are filled by
 * ObserveAccessory, or slot by slot through SetAccessoryMulti when the request is marked multi.
 * ImageLoad starts the upper-body image load on its own, separate from the status update.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

namespace UnitDetail
{
    public class UnitDetailStatusView : UnitStatusView
    {
        public UIAssetLoadController unitBigProxy;
        public UnityEngine.UI.RawImage BigImage = null;
        public UnityEngine.GameObject ExpGauge = null;
        public UnityEngine.UI.Text MaxLvText = null;
        public UnityEngine.UI.Text BackStoryText = null;
        public UnityEngine.RectTransform BackScroll = null;
        /// <summary>
        /// Captured in Awake and written back on every UpdateUnitStatus, so the backstory scroll
        /// returns to its starting position each time a unit is shown.
        /// </summary>
        private Vector2 m_InitBackStoryPosition;

        /// <summary>
        /// Carries the unit and the two accessories whose traits go into the displayed totals;
        /// isMulti decides whether UpdateUnitStatus fills the accessory slots itself or leaves them
        /// to SetAccessoryMulti.
        /// </summary>
        public class Request
        {
            public UserUnitData userUnit;
            public UserAccessoryData userAccessory01;
            public UserAccessoryData userAccessory02;
            public bool isMulti = false;

            /// <summary>
            /// isMulti is not a constructor argument and keeps its default of false; callers set it
            /// after construction.
            /// </summary>
            public Request(UserUnitData userUnit, UserAccessoryData userAccessory01, UserAccessoryData userAccessory02)
            {
                this.userUnit = userUnit;
                this.userAccessory01 = userAccessory01;
                this.userAccessory02 = userAccessory02;
            }
        }

        void Awake()
        {
            m_InitBackStoryPosition = BackScroll.anchoredPosition;
        }

        public UnityEngine.UI.Text[] unitResistTexts;

        /// <summary>
        /// Holds the Download coroutine currently running, so ImageLoad can stop it before starting
        /// a new one.
        /// </summary>
        IEnumerator coroutine = null;

        /// <summary>
        /// Toggled together by SetActiveMultiDisableObjects.
        /// </summary>
        public List<UnityEngine.GameObject> MultiDisableObj;

        protected Request request;

        /// <summary>
        /// The request is stored before the base data is set, and UpdateUnitStatus reads both, so
        /// this must run before any UpdateUnitStatus call.
        /// </summary>
        public void SetData(Request request)
        {
            this.request = request;
            base.SetData(request.userUnit);
        }

        /// <summary>
        /// Does not call the base version, so there is no id 0 placeholder handling and no
        /// big-image load here; ImageLoad handles the image separately.
        /// </summary>
        public override void UpdateUnitStatus()
        {
            // The totals use the request's two accessory slots, not the accessory ids recorded on
            // the unit.
            UnitParameter unitParameter = GetUnitParameter(
                request.userUnit, 
                new UserAccessoryData[] { request.userAccessory01, request.userAccessory02 }
            );

            if (Name != null)
                Name.text = TextBase.Name + data.unitDM.name;

            if (Level != null)
                Level.text = TextBase.Level + data.level.ToString();

            if (Exp != null)
            {
                string Fixtext = "0";
                // Remaining experience is the table value for the current level minus the unit's
                // exp, e.g. a table value of 500 and exp 320 give "180"; at max level it stays
                // "0".
                if (data.level < data.max_lv)
                    Fixtext = (CacheManager.UnitExpMasterData[data.level.ToString()].exp - data.exp).ToString();

                Exp.text = Fixtext;
            }

            if (Limit_over_num != null)
                Limit_over_num.text = TextBase.Limit_over_num + data.limit_over_num.ToString();

            if (Hp != null)
                Hp.text = TextBase.Hp + data.hp.ToString();

            if (Atk != null)
                Atk.text = TextBase.Atk + data.atk.ToString();

            if (Agl != null)
                Agl.text = TextBase.Agl + data.agi.ToString();

            // These show only what traits and accessories change, i.e. computed total minus raw
            // stat, so reductions can make them negative.
            if (acsHp != null)
                acsHp.text = (unitParameter.HP - data.hp).ToString();

            if (acsAtk != null)
                acsAtk.text = (unitParameter.Atk - data.atk).ToString();

            if (acsAgl != null)
                acsAgl.text = (unitParameter.Agi - data.agi).ToString();

            if (rartyView != null)
                rartyView.Set(data);

            if (ExpGauge != null)
                ExpGauge.GetComponent<UnityEngine.UI.Slider>().value = (data.level < data.max_lv) ? (((float)data.exp) / ((float)CacheManager.UnitExpMasterData[data.level.ToString()].exp)) : 1.0f;

            if(MaxLvText != null)
                MaxLvText.text = (data.limit_over_num*5+ CacheManager.RarityMasterData[data.unitDM.rarity.ToString()].max_lv).ToString();

            if(BackStoryText != null)
                BackStoryText.text = CacheManager.UnitStoryMasterData[data.unit_id.ToString()]["1"].story;
            if (BackScroll != null)
                BackScroll.anchoredPosition = m_InitBackStoryPosition;

            if (unitResistTexts.Length > 0)
            {
                for (int i = 0; i < unitResistTexts.Length; i++)
                {

                }
            }

            // In multi mode the slots are left untouched here and are expected to be filled
            // through SetAccessoryMulti.
            if (!request.isMulti)
            {
                ObserveAccessory();
            }
        }

        /// <summary>
        /// A slot is shown only when the request holds an accessory for it, but the data displayed
        /// is fetched from GameDataManager by the unit's equipped accessory id.
        /// </summary>
        protected override void ObserveAccessory()
        {
            if (AccessoryView.Length > 0)
            {
                if (request.userAccessory01 != null && AccessoryView[0].gameObject.GetActive())
                {
                    AccessoryView[0].Set(GameDataManager.Instance.userAccessoryData.Data[data.accessories_id]);
                    AccessoryView[0].Observe();
                }
                else
                {
                    AccessoryView[0].SetNull();
                }

                if (request.userAccessory02 != null && AccessoryView[0].gameObject.GetActive())
                {
                    AccessoryView[1].Set(GameDataManager.Instance.userAccessoryData.Data[data.accessories_id_2]);
                    AccessoryView[1].Observe();
                }
                else
                {
                    AccessoryView[1].SetNull();
                }
            }
        }

        /// <summary>
        /// A null accessory clears the slot view; slot indexes AccessoryView directly, so it must
        /// be within the array.
        /// </summary>
        public void SetAccessoryMulti(int slot, UserAccessoryData accessory)
        {
            if (accessory == null)
            {
                AccessoryView[slot].SetNull();
            }
            else
            {
                AccessoryView[slot].Set(accessory);
                AccessoryView[slot].Observe();
            }
        }

        /// <summary>
        /// Left empty so the base job-view update does not run through this hook; ImageLoad sets
        /// the job view instead.
        /// </summary>
        protected override void SetImage()
        {
        }

        /// ユニットの画像つくる
        public void ImageLoad()
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the job view and image
            // are not touched until the view is active.
            if (!gameObject.GetActive()) return;

            if (jobView != null)
            {
                jobView.Set(data);
            }

            // Stopping the previous load first keeps at most one Download running when units are
            // switched quickly.
            if (coroutine != null)
            {
                this.StopCoroutine(coroutine);
                coroutine = null;
            }
            coroutine = Download();
            StartCoroutine(coroutine);
        }

        IEnumerator Download()
        {
            string unit_id = string.Format("{0:D4}", data.unit_id);


            // The loading size is set before LoadWithAlpha so the load uses it.
            unitProxy.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64;

            UnitAssetPath unitAsset = new UnitAssetPath((int)data.unit_id, 0);
            unitProxy.LoadWithAlpha(
                GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset),
                GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset)
            );

            // Yields a single frame and ends; the image itself loads inside unitProxy.
            yield return 0;
        }

        void SetUnitResist()
        {

        }

        /// <summary>
        /// Every object in MultiDisableObj receives the same active state.
        /// </summary>
        public void SetActiveMultiDisableObjects(bool active)
        {
            foreach(var obj in MultiDisableObj)
            {
                obj.SetActive(active);
            }
        }

        /// <summary>
        /// Collects trait ids in order: unit abilities first, then accessory magic. Duplicates are
        /// kept, so the same trait coming from two sources is applied twice in GetUnitParameter.
        /// userAccessory must have at least two entries.
        /// </summary>
        public List<int> GetTraitIDs(UserUnitData userUnit, UserAccessoryData[] userAccessory)
        {
            List<int> allTrait = new List<int>();
            {
                // 特性
                UnitUnlockDataModel unlock = userUnit.GetUnitUnlock();
                // An ability contributes only when both the unlock record and the unit's master
                // data give a nonzero id for it.
                if (unlock.ability01 != 0) // やっておかないとNullになった時にエラーが出る
                    if (userUnit.unitDM.ability01 != 0)
                        allTrait.AddRange(userUnit.GetAbilityTrait(userUnit.unitDM.ability01));

                if (unlock.ability02 != 0) // やっておかないとNullになった時にエラーが出る
                    if (userUnit.unitDM.ability02 != 0)
                        allTrait.AddRange(userUnit.GetAbilityTrait(userUnit.unitDM.ability02));

                if (unlock.ability03 != 0) // やっておかないとNullになった時にエラーが出る
                    if (userUnit.unitDM.ability03 != 0)
                        allTrait.AddRange(userUnit.GetAbilityTrait(userUnit.unitDM.ability03));

                if (unlock.ability04 != 0) // やっておかないとNullになった時にエラーが出る
                    if (userUnit.unitDM.ability04 != 0)
                        allTrait.AddRange(userUnit.GetAbilityTrait(userUnit.unitDM.ability04));
            }

            // A slot counts only when the request holds an accessory; a null entry is treated as
            // an empty slot even when the unit has one equipped.
            if (userAccessory[0] != null)
            {// アクセサリの特性
                UserAccessoryData target = userAccessory[0];
                // Rank n adds magic1 through magicn, e.g. rank 3 adds magic1, magic2 and magic3;
                // rank 0 adds none and rank 5 or above adds all five.
                if (target.rank >= 1)
                {
                    allTrait.Add(target.accessoryDM.magic1);
                }
                if (target.rank >= 2)
                {
                    allTrait.Add(target.accessoryDM.magic2);
                }
                if (target.rank >= 3)
                {
                    allTrait.Add(target.accessoryDM.magic3);
                }
                if (target.rank >= 4)
                {
                    allTrait.Add(target.accessoryDM.magic4);
                }
                if (target.rank >= 5)
                {
                    allTrait.Add(target.accessoryDM.magic5);
                }
            }
            if (userAccessory[1] != null)
            {// アクセサリの特性
                UserAccessoryData target = userAccessory[1];
                if (target.rank >= 1)
                {
                    allTrait.Add(target.accessoryDM.magic1);
                }
                if (target.rank >= 2)
                {
                    allTrait.Add(target.accessoryDM.magic2);
                }
                if (target.rank >= 3)
                {
                    allTrait.Add(target.accessoryDM.magic3);
                }
                if (target.rank >= 4)
                {
                    allTrait.Add(target.accessoryDM.magic4);
                }
                if (target.rank >= 5)
                {
                    allTrait.Add(target.accessoryDM.magic5);
                }
            }

            return allTrait;
        }

        /// <summary>
        /// Starts from the raw stats and applies every trait from GetTraitIDs. Percentage boosts
        /// are applied first, then flat additions, then reductions, and each result is clamped to
        /// at least 1. The call in UpdateUnitStatus passes the request's two accessories.
        /// </summary>
        private UnitParameter GetUnitParameter(UserUnitData userUnit, UserAccessoryData[] userAccessory)
        {
            UnitParameter unitParameter = new UnitParameter();
            List<int> allTrait = GetTraitIDs(userUnit, userAccessory);

            unitParameter.Atk = userUnit.atk;
            unitParameter.HP = userUnit.hp;
            unitParameter.Agi = userUnit.agi;

            // 特性の順番で計算
            List<int> MaxAtkPriority = new List<int>();
            List<int> MaxHpPriority = new List<int>();
            List<int> MaxAglPriority = new List<int>();
            
            List<int> CangeAtkPriority = new List<int>();
            List<int> CangeHpPriority = new List<int>();
            List<int> CangeAglPriority = new List<int>();

            int AtkAddValue = 0;
            int HpAddValue = 0;
            int AglAddValue = 0;

            // enchant_id picks the stat (1 Atk, 2 HP, 3 Agi) and enchant_value1 picks the kind (0
            // flat add, 1 percentage). Other ids or kinds are skipped.
            foreach (var trait in allTrait)
            {
                EnchantMasterDataModel enchant = CacheManager.EnchantMasterData[trait.ToString()];
                if (enchant.enchant_id == 1)
                {
                    if (enchant.enchant_value1 == 0)
                    {// 基礎値上昇
                        AtkAddValue += enchant.enchant_value2;
                    }
                    else if (enchant.enchant_value1 == 1)
                    {// 最終値補正
                        // enchant_value2 is a percentage where 100 means unchanged; exactly 100
                        // lands in neither list and has no effect.
                        if (100 < enchant.enchant_value2)
                        {
                            MaxAtkPriority.Add(enchant.enchant_value2);
                        }
                        else if(enchant.enchant_value2 < 100)
                        {// マイナスの時の補正
                            CangeAtkPriority.Add(enchant.enchant_value2);
                        }
                    }
                }
                else if (enchant.enchant_id == 2)
                {
                    if (enchant.enchant_value1 == 0)
                    {// 基礎値上昇
                        HpAddValue += enchant.enchant_value2;
                    }
                    else if (enchant.enchant_value1 == 1)
                    {// 最終値補正
                        if (100 < enchant.enchant_value2)
                        {
                            MaxHpPriority.Add(enchant.enchant_value2);
                        }
                        else if (enchant.enchant_value2 < 100)
                        {// マイナスの時の補正
                            CangeHpPriority.Add(enchant.enchant_value2);
                        }
                    }
                }
                else if (enchant.enchant_id == 3)
                {
                    if (enchant.enchant_value1 == 0)
                    {// 基礎値上昇
                        AglAddValue += enchant.enchant_value2;
                    }
                    else if (enchant.enchant_value1 == 1)
                    {// 最終値補正
                        if (100 < enchant.enchant_value2)
                        {
                            MaxAglPriority.Add(enchant.enchant_value2);
                        }
                        else if (enchant.enchant_value2 < 100)
                        {// マイナスの時の補正
                            CangeAglPriority.Add(enchant.enchant_value2);
                        }
                    }
                }
            }

            float AddAtk = 0;
            foreach (var value in MaxAtkPriority)
            {
                // Every boost is taken from the raw stat rather than compounded, and the float sum
                // is truncated once, e.g. atk 200 with boosts 120 and 110 adds 40 + 20 = 60.
                AddAtk += userUnit.atk * (value - 100) * 0.01f;
            }
            unitParameter.Atk += (int)AddAtk;
            unitParameter.Atk += AtkAddValue;

            foreach (var value in CangeAtkPriority)
            {
                // Each reduction removes its own share of the raw stat and is truncated on its
                // own, e.g. atk 200 with value 80 subtracts 200 - 160 = 40.
                unitParameter.Atk -= (int)(userUnit.atk - userUnit.atk * value * 0.01f);
            }

            float AddHp = 0;
            foreach (var value in MaxHpPriority)
            {
                AddHp += userUnit.hp * (value - 100) * 0.01f;
            }
            unitParameter.HP += (int)AddHp;
            unitParameter.HP += HpAddValue;

            foreach (var value in CangeHpPriority)
            {
                unitParameter.HP -= (int)(userUnit.hp - userUnit.hp * value * 0.01f);
            }

            float AddAgl = 0;
            foreach (var value in MaxAglPriority)
            {
                AddAgl += userUnit.agi * (value - 100) * 0.01f;
            }
            unitParameter.Agi += (int)AddAgl;
            unitParameter.Agi += AglAddValue;

            
            foreach (var value in CangeAglPriority)
            {
                unitParameter.Agi -= (int)(userUnit.agi - userUnit.agi * value * 0.01f);
            }

            // Reductions can take a stat to zero or below; such a result is shown as 1.
            if(unitParameter.Atk <= 0)
            {
                unitParameter.Atk = 1;
            }
            if (unitParameter.HP <= 0)
            {
                unitParameter.HP = 1;
            }
            if (unitParameter.Agi <= 0)
            {
                unitParameter.Agi = 1;
            }

            return unitParameter;
        }
    }
}
