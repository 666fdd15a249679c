/*
 * Keeps one StatusGauge per view id. SetGaugePrefab spawns the prefab for the gauge type under
 * this object, passes it a callback that removes it, and replaces any gauge already stored for
 * that id. The other methods look the gauge up by view id and forward the call, doing nothing when
 * no gauge is stored; in that case GetEndFlag returns true so that callers waiting on the drain
 * animations can go on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// ステータスゲージのUIコントローラー
    /// </summary>
    public class StatusGaugeController : MonoBehaviour
    {
        /// <summary>
        /// The numeric values index StatusGaugePrefab: MidBoss 0, Unit 1, Zako 2.
        /// </summary>
        public enum StatusGaugeType
        {
            MidBoss,
            Unit,
            Zako
        };

        public GameObject[] StatusGaugePrefab;

        /// <summary>
        /// ステータスゲージを保存しておく用
        /// </summary>
        public Dictionary<int, StatusGauge> StatusGaugeObj = new Dictionary<int, StatusGauge>();

        /// <summary>
        /// num is the player-number sprite index, used only by Unit gauges.
        /// </summary>
        public void SetGaugePrefab(StatusGaugeType type,GameObject target, int view_id, int num)
        {
            //生成
            GameObject gauge = (GameObject)Instantiate(StatusGaugePrefab[(int)type], Vector3.zero, Quaternion.identity);

            //親登録
            gauge.transform.SetParent(transform);

            //オブジェクト位置初期化
            gauge.transform.localPosition = Vector3.zero;

            //スケール初期化
            gauge.transform.localScale = Vector3.one;

            //セット
            StatusGauge status = gauge.GetComponent<StatusGauge>();

            //バー初期化
            status.SetStatusGauge(type,view_id, target, num,(x) => { DestroyGauge(x); });

            //ゲージ格納前に古いゲージの削除
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                // Dictionary.Add throws on an existing key, so the old gauge is removed and
                // destroyed first.
                DestroyGauge(view_id);
            }

            //view_idとstatusをセットで保存
            StatusGaugeObj.Add(view_id, status);
        }

        public void SetHP(int view_id,float HPRatio, bool BossBreak = true)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                // HPRatio is a percentage: 75 becomes slider value 0.75.
                StatusGaugeObj[view_id].SetHP(HPRatio / 100f,BossBreak);
            }
        }

        public void SetHPText(int view_id,int hp)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                // Only non-Unit gauges show the number.
                StatusGaugeObj[view_id].SetZakoHP(hp);
            }
        }

        public void SetHPRed(int view_id)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                StatusGaugeObj[view_id].SetHPRed();
            }
        }

        public bool GetEndFlag(int view_id)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                return StatusGaugeObj[view_id].GetEndCoroutine();
            }

            //StatusGauge.EndFlagがデータに存在しない場合はtrueを返して進める
            return true;
        }

        /// <summary>
        /// ゲージを削除する用メソッド
        /// </summary>
        /// <param name="View_id"></param>
        public void DestroyGauge(int View_id)
        {
            // Unknown ids are ignored, so a second removal request for the same id does nothing.
            if (!StatusGaugeObj.ContainsKey(View_id))
            {
                return;
            }

            //ゲージを取得
            var basyuImage = StatusGaugeObj[View_id];

            //コンテナからゲージを削除
            StatusGaugeObj.Remove(View_id);

            //ゲージを削除
            Destroy(basyuImage.gameObject);
        }

        public void SetBreak(int view_id, float BreakRatio)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                // BreakRatio is passed to the slider unchanged, while SetHP divides by 100.
                StatusGaugeObj[view_id].SetBreakSlider(BreakRatio);
            }
        }
        /// <summary>
        /// ブレイクゲージのアクティブ切り替え
        /// </summary>
        public void SetBreakGaugeActive(int view_id, bool flag)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                // Shows or hides only the break bar, without the training-mode rule that SetActive
                // applies.
                StatusGaugeObj[view_id].SetBreakSliderActive(flag);
            }
        }

        /// <summary>
        /// ブレイク中表示用のアイコンアクティブ切り替え
        /// 雑魚敵用
        /// </summary>
        public void SetZakoBreakGaugeActive(int view_id, bool flag)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                StatusGaugeObj[view_id].SetBreakImageActive(flag);
            }
        }


        /// <summary>
        /// ColorClear判定によって表示を切り替える
        /// </summary>
        public void SetColorClear(int view_id, bool flag)
        {
            if (StatusGaugeObj.ContainsKey(view_id))
            {
                // true shows the gauge's bars and background, false hides them and clears the
                // background colour.
                StatusGaugeObj[view_id].SetActive(flag);
            }
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }

}
