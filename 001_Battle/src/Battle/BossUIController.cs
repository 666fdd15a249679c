/*
 * Maps boss view IDs to the gauge slots in BossGauge and forwards each boss's updates to its
 * gauge. SetBossUI must run first for a view ID: it claims a slot, resets it, binds its buff row
 * and records the ID in BossID in registration order. SetName then activates that gauge but leaves
 * it transparent, and SetBossHPActive makes only the chosen gauge opaque. SetName needs a
 * registered ID, while the other setters ignore unknown ones. Each frame the whole panel moves off
 * screen while the local actor has GradeUpBlind outside an ultimate.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// ボスのHPを管理するクラス
    /// </summary>
    public class BossUIController : MonoBehaviour
    {
        /// <summary>
        /// ボスのHPゲージ
        /// </summary>
        public BossStatusGauge[] BossGauge;

        /// <summary>
        /// View ID to gauge. Dictionary.Add in SetBossUI throws if a view ID is registered twice
        /// before Init clears it.
        /// </summary>
        private Dictionary<int, BossStatusGauge> Bossstatus = new Dictionary<int, BossStatusGauge>();
        private Vector3 basePosition;
        /// <summary>
        /// Registered view IDs in order. Its count also picks the slot for the next non-raid boss.
        /// </summary>
        List<int> BossID = new List<int>();

        // Start is called before the first frame update
        private void Start()
        {
            // Saved so Update can put the panel back after hiding it.
            this.basePosition = this.transform.localPosition;
        }


        // Update is called once per frame
        private void Update()
        {
            if (PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) &&
                (!PhotonSingleton<BattleManager>.Instance.InUlt))
            {
                // The panel is hidden by moving it far outside the canvas rather than deactivating
                // it, so the gauges keep their state.
                this.transform.localPosition = new Vector3(9999, 9999, 0);
            }
            else
            {
                this.transform.localPosition = this.basePosition;
            }
        }

        /// <summary>
        /// ボスのUIを設定する
        /// </summary>
        /// <param name="view_id">ViewID</param>
        /// <param name="isRaidboss">レイドボスか</param>
        public void SetBossUI(int view_id, bool isRaidboss)
        {
            if (isRaidboss == true)
            {
                // Raid bosses always take slot 2, the slot SetGCCount casts to
                // RaidBossStatusGauge.
                this.Bossstatus.Add(view_id, this.BossGauge[2]);
                BossGauge[2].Init();
                BossGauge[2].SetBuffDebuff(view_id);
                BossID.Add(view_id);
            }
            else
            {
                // The nth non-raid boss registered takes slot n: the first gets BossGauge[0], the
                // second BossGauge[1].
                this.Bossstatus.Add(view_id, this.BossGauge[this.BossID.Count]);
                BossGauge[BossID.Count].Init();
                BossGauge[BossID.Count].SetBuffDebuff(view_id);
                BossID.Add(view_id);
            }
        }

        /// <summary>
        /// ボスのUIの情報を初期化する
        /// </summary>
        public void Init()
        {
            // Only the mappings are cleared. The gauge objects keep their values and active state
            // until SetBossUI calls Init on them again.
            this.Bossstatus.Clear();
            this.BossID.Clear();
        }

        public void SetName(int view_id, string name)
        {
            this.Bossstatus[view_id].SetName(name);
            // The gauge is brought to the front and activated, but with alpha 0 it stays invisible
            // until SetBossHPActive selects it.
            this.Bossstatus[view_id].gameObject.transform.SetAsLastSibling();
            this.Bossstatus[view_id].gameObject.SetActive(true);
            this.Bossstatus[view_id].Group.alpha = 0;
        }

        /// <summary>
        /// HPを設定する
        /// </summary>
        /// <param name="view_id">ViewID</param>
        /// <param name="HPValue">HPの値(float/0～100固定)</param>
        /// <param name="BossBreak">ブレイクさせるか</param>
        public void SetHP(int view_id, float HPValue, bool BossBreak = true, int HP = 0)
        {
            if (this.Bossstatus.ContainsKey(view_id) == true)
            {
                // HPValue is a 0–100 percentage and the slider takes 0–1, so 75 becomes 0.75.
                this.Bossstatus[view_id].SetHP(HPValue / 100, BossBreak);
                // The numeric HP label is created and updated only while the UI debug flag is on.
                if (Singleton<BattleUIController>.Instance.debugFlag == true)
                {
                    this.Bossstatus[view_id].SetHPText(HP);
                }
            }
        }

        public void SetBossHPActive(int view_id)
        {
            // An unregistered ID leaves every gauge as it is.
            if(!this.Bossstatus.ContainsKey(view_id) == true)
            {
                return;
            }

            // Every registered gauge is visited. The matching one is raised, activated and made
            // opaque; the others only become transparent and stay active.
            for(int i=0;i< BossID.Count;i++)
            {
                if(BossID[i] == view_id)
                {
                    this.Bossstatus[BossID[i]].gameObject.transform.SetAsLastSibling();
                    this.Bossstatus[BossID[i]].gameObject.SetActive(true);
                    this.Bossstatus[BossID[i]].Group.alpha = 1;
                }
                else
                {
                    this.Bossstatus[BossID[i]].Group.alpha = 0;
                }
            }
        }

        /// <summary>
        /// 相手のHPゲージを赤色に変更する
        /// </summary>
        /// <param name="view_id">相手のView ID</param>
        public void SetHPRed(int view_id)
        {
            if (this.Bossstatus.ContainsKey(view_id) == true)
            {
                this.Bossstatus[view_id].SetHPRed();
            }
        }
        /// <summary>
        /// ブレイクを設定する
        /// </summary>
        /// <param name="view_id">ViewID</param>
        /// <param name="BreakValue">ブレイク値</param>
        public void SetBreak(int view_id, float BreakValue)
        {
            if (this.Bossstatus.ContainsKey(view_id) == true)
            {
                this.Bossstatus[view_id].SetBreakSlider(BreakValue);
            }
        }

        public bool GetEndFlag(int view_id)
        {
            if (this.Bossstatus.ContainsKey(view_id) == true)
            {
                return this.Bossstatus[view_id].GetEndCoroutine();
            }
            // An unregistered view ID reads as not finished.
            return false;
        }

        /// <summary>
        /// GCゲージ数を設定する
        /// </summary>
        public void SetGCCount(int GC)
        {
            ((RaidBossStatusGauge)this.BossGauge[2]).SetGCCount(GC);
        }

    }
}
