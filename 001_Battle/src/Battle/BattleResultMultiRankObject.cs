/*
 * Displays a multi rank: the rank number, a point gauge, the points gained and the points still
 * needed for the next rank. BattleResultMultiRankController calls Init once to build the rank
 * prefab and show the pre-battle state from bMultiData. It then calls UpdateUI on each frame of
 * the count-up, and SetAfterMultiRankUI to show the stored post-battle state from userData. Both
 * the gauge fill and the needed points come from the rank master's point value for the shown rank.
 * ActiveRankUpEffect and DeActiveRankUpEffect share one effect instance created on first use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Battle
{
    public class BattleResultMultiRankObject : MonoBehaviour
    {
        public Text MultiRankText;
        public Slider MultiRankPointGauge;
        public Text AddMultiRankPointText;
        public Text NeedNextMultiRankPointText;
        /// <summary>
        /// Prefab copied by MakeRankUpEffect; it is separate from RankUpEffectPre.
        /// </summary>
        public GameObject RankUpEffect;
        public GameObject MultiRankParent;
        /// <summary>
        /// Created from MultiRankUpPre on the first rank up and reused afterwards; if it is
        /// assigned in the inspector, that object is reused from the start.
        /// </summary>
        public GameObject RankUpEffectPre;
        public GameObject RankUpEffectPreParent;

        public void Init()
        {
            var multiRank = Instantiate(Singleton<BattleResultDataManager>.Instance.MultiRankPre);
            multiRank.transform.SetParent(MultiRankParent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(multiRank, Vector3.one);

            SetBeforeMultiRankUI();
        }

        public void SetBeforeMultiRankUI()
        {
            MultiRankText.text = Singleton<BattleResultDataManager>.Instance.bMultiData.rank.ToString();

            // Gauge fill is points over the rank's required points. Example: 300 of 1000 gives
            // 0.3, and the needed label shows 700.
            MultiRankPointGauge.value = (float)Singleton<BattleResultDataManager>.Instance.bMultiData.exp /
                                        (float)CacheManager.MultiRankMasterData[Singleton<BattleResultDataManager>.Instance.bMultiData.rank.ToString()].point;

            AddMultiRankPointText.text = Singleton<BattleResultDataController>.Instance.multiExpDataList[0].ToString();

            NeedNextMultiRankPointText.text =
                ((float)CacheManager.MultiRankMasterData[Singleton<BattleResultDataManager>.Instance.bMultiData.rank.ToString()].point -
                 (float)Singleton<BattleResultDataManager>.Instance.bMultiData.exp).ToString();
        }

        public void SetAfterMultiRankUI()
        {
            MultiRankText.text = Singleton<GameDataManager>.Instance.userData.MultiRankId.ToString();

            MultiRankPointGauge.value = (float)Singleton<GameDataManager>.Instance.userData.Multi_rank_point /
                                        (float)CacheManager.MultiRankMasterData[Singleton<GameDataManager>.Instance.userData.MultiRankId.ToString()].point;

            // Matches the count-up's final frame: entry 1 when first_clear is non-zero, otherwise
            // entry 0.
            if (Singleton<BattleResultDataController>.Instance.rewardEffectData.first_clear == 0)
            {
                AddMultiRankPointText.text = Singleton<BattleResultDataController>.Instance.multiExpDataList[0].ToString();
            }
            else
            {
                AddMultiRankPointText.text = Singleton<BattleResultDataController>.Instance.multiExpDataList[1].ToString();
            }


            NeedNextMultiRankPointText.text =
                ((float)CacheManager.MultiRankMasterData[Singleton<GameDataManager>.Instance.userData.MultiRankId.ToString()].point -
                 (float)Singleton<GameDataManager>.Instance.userData.Multi_rank_point).ToString();
        }

        /// <summary>
        /// Example: level 5, exp 250 and maxExp 1000 set the gauge to 0.25 and the needed label to
        /// 750.
        /// </summary>
        public void UpdateUI(int level, float exp, float maxExp, float addExp)
        {
            MultiRankText.text = level.ToString();
            MultiRankPointGauge.value = exp / maxExp;
            AddMultiRankPointText.text = addExp.ToString();
            NeedNextMultiRankPointText.text = (maxExp - exp).ToString();
        }

        /// <summary>
        /// MRの獲得経験値だけを更新する
        /// </summary>
        /// <param name="exp"></param>
        public void UpdateAddExpUI(float exp)
        {
            AddMultiRankPointText.text = exp.ToString();
        }


        public GameObject MakeRankUpEffect()
        {
            return Instantiate(RankUpEffect);
        }

        /// <summary>
        /// ランクアップ演出の再生
        /// </summary>
        /// <returns></returns>
        public IEnumerator ActiveRankUpEffect()
        {
            // Parented under RankUpEffectPreParent and reset through InitRectTransform only when
            // created; later rank ups just reactivate it.
            if (RankUpEffectPre == null)
            {
                RankUpEffectPre = Instantiate(Singleton<BattleResultDataManager>.Instance.MultiRankUpPre);
                RankUpEffectPre.transform.SetParent(RankUpEffectPreParent.transform);

                Singleton<GameUIManager>.Instance.InitRectTransform(RankUpEffectPre, Vector3.one);
            }
            else
            {
                RankUpEffectPre.SetActive(true);
            }
            // The controller's loop waits on this coroutine, so this delay is the pause for each
            // rank up.
            yield return new WaitForSeconds(2.5f);

            RankUpEffectPre.SetActive(false);
        }

        /// <summary>
        /// Called before the release popups to hide an effect that may still be showing; does
        /// nothing if no effect was created.
        /// </summary>
        public void DeActiveRankUpEffect()
        {
            if (RankUpEffectPre != null)
            {
                RankUpEffectPre.SetActive(false);
            }
        }
    }
}
