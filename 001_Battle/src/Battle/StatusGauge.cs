/*
 * Screen-space gauge that follows a world object and shows its HP, a trailing red HP bar, a break
 * bar and, for units, a player-number sprite. StatusGaugeController creates it and calls
 * SetStatusGauge with a type, a view id, a target and a removal callback. After that it drives the
 * gauge through SetHP, SetBreakSlider, SetZakoHP and SetActive. LateUpdate projects the target
 * onto the canvas each frame and calls the callback once the target is gone. At zero HP, two
 * coroutines drain the red and break bars and share EndFlag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// ボタンのステータスコントローラー
    /// </summary>
    public class StatusGauge : MonoBehaviour
    {
        /// <summary>
        /// HPバー
        /// </summary>
        public Slider HPSlider;

        /// <summary>
        /// HPバー追従
        /// </summary>
        public Slider HPRedSlider;

        public Slider BreakSlider;

        public GameObject BreakImageObj;

        /// <summary>
        /// 何Pかの表示
        /// </summary>
        public Image PlayerNum;

        /// <summary>
        /// デバフ発動中かどうかの画像表示
        /// </summary>
        public Slider[] Debuff;

        /// <summary>
        /// 何P表示用のスプライト
        /// </summary>
        public Sprite[] PlayerNumSplite;

        public GameObject target;

        /// <summary>
        /// Stays 0 until SetStatusGauge runs, and while it is 0 UpdatePosition does nothing.
        /// </summary>
        int View_id;

        StatusGaugeController.StatusGaugeType type;

        RectTransform rect;

        private Vector2 Scale;

        UnityEngine.Events.UnityAction<int> Action;

        IEnumerator HPCoroutine;

        IEnumerator BreakCoroutine;

        /// <summary>
        /// Each drain coroutine sets it false when it starts and true when it ends, so it reflects
        /// the latest write from either one.
        /// </summary>
        bool EndFlag = true;

        Text HPtext;

        /// <summary>
        /// Viewport point outside the 0 to 1 range; scaled by the canvas size it gives minus one
        /// canvas width and height.
        /// </summary>
        Vector2 blindPosition = new Vector2(-1.0f, -1.0f);

        Vector2 posi = Vector2.zero;

        Vector2 calcVec2 = Vector2.zero;

        /// <summary>
        /// World-space offset added to a unit target so its gauge is projected from 2 units above
        /// it.
        /// </summary>
        Vector3 upVec3 = new Vector3(0, 2, 0);

        private Image Background;

        // Use this for initialization
        void Start()
        {
            // Background stays null until Start runs, and until then SetActive skips the colour
            // change.
            Background = GetComponent<Image>();
        }

        /// <summary>
        /// タイミングゲージ初期化メソッド
        /// </summary>
        /// <param name="type"></param>
        /// <param name="View_id"></param>
        /// <param name="target"></param>
        /// <param name="num"></param>
        /// <param name="action"></param>
        public void SetStatusGauge(StatusGaugeController.StatusGaugeType type, int View_id,GameObject target, int num, UnityEngine.Events.UnityAction<int> action)
        {
            Action = action;
            this.type = type;
            this.View_id = View_id;
            this.target = target;

            //BreakSliderの増減方向設定
            if (BreakSlider != null)
            {
                // Stretches the fill rect's anchors over the whole slider area.
                BreakSlider.fillRect.anchorMax = Vector2.one;
                BreakSlider.fillRect.anchorMin = Vector2.zero;
            }

            if (type == StatusGaugeController.StatusGaugeType.Unit)
            {
                // num indexes PlayerNumSplite only for Unit gauges.
                PlayerNum.sprite = PlayerNumSplite[num];
            }
        }

        public void SetZakoHP(int hp)
        {
            if(type != StatusGaugeController.StatusGaugeType.Unit)
            {
                // The label is built on the first call and later calls only change its text; Unit
                // gauges never get one.
                if (HPtext == null)
                {
                    //敵のHPを表示
                    GameObject TextObject = new GameObject("HPtext");
                    RectTransform TransInfo = TextObject.AddComponent<RectTransform>();
                    TransInfo.SetParent(transform);
                    // Creates a 160 by 50 label whose anchored position is 50 units up.
                    TransInfo.sizeDelta = new Vector2(160, 50);
                    TransInfo.anchoredPosition = new Vector2(0, 50);
                    TransInfo.localRotation = Quaternion.identity;
                    TransInfo.localScale = Vector3.one;

                    //テキストオブジェ追加して初期化
                    HPtext = TextObject.AddComponent<Text>();
                    HPtext.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
                    HPtext.fontSize = 40;
                    HPtext.color = Color.green;
                    HPtext.alignment = TextAnchor.UpperCenter;
                }
                HPtext.text = hp.ToString();
            }
        }

        // Update is called once per frame
        void LateUpdate()
        {
            UpdatePosition();
        }


        /// <summary>
        /// 位置情報更新
        /// </summary>
        void UpdatePosition()
        {
            if(View_id == 0)
            {
                return;
            }
            if (target == null)
            {
                // StatusGaugeController's callback removes and destroys this gauge, so a missing
                // target ends its life here.
                Action(View_id);
                return;
            }
            
            posi = Camera.main.WorldToViewportPoint(target.transform.position);

            if (rect == null)
            {
                rect = this.gameObject.GetComponent<RectTransform>();
            }

            // Non-unit gauges sit at the projected point: viewport (0.5, 0.25) on a 1920 by 1080
            // canvas gives anchored position (960, 270).
            if (type != StatusGaugeController.StatusGaugeType.Unit)
            {
                //ステータス付与中はパルスの時に対象が分からないように座標を移動させる
                if(PhotonSingleton<BattleManager>.Instance.MyActor != null)
                if (PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
                {
                    // While the local actor has GradeUpBlind, every non-unit gauge goes to the
                    // same fixed point, so none of them marks its target.
                    posi = blindPosition;
                }

                //メモリサイズ代入用
                calcVec2.Set(posi.x * Singleton<BattleUIController>.Instance.GetCanvasSize().x,
                    posi.y * Singleton<BattleUIController>.Instance.GetCanvasSize().y);

                //座標更新
                rect.anchoredPosition = calcVec2;
            }
            else
            {
                //アニメーションさせるため位置座標を少し調整
                Vector3 calcVec3 = target.transform.position;
                // Unit gauges project a point 2 world units above the target instead.
                calcVec3 += upVec3;
                posi = Camera.main.WorldToViewportPoint(calcVec3);
                //メモリサイズ代入用
                calcVec2.Set(posi.x * Singleton<BattleUIController>.Instance.GetCanvasSize().x,
                    posi.y * Singleton<BattleUIController>.Instance.GetCanvasSize().y);

                //座標更新
                rect.anchoredPosition = calcVec2;
            }
        }

        public virtual void SetHP(float Value,bool BossBreak = true)
        {
            HPSlider.value = Value;
            // Without BossBreak the red bar matches the new value at once; with it, the red bar
            // keeps its old value until it is drained.
            if (!BossBreak)
            {
                HPRedSlider.value = Value;
            }

            //HPが0になったとき
            //行動順が来た時にHPが0だったユニットと同じ
            if (Value == 0)
            {
                // At zero HP the red bar drains to match, and gauges that have a break bar also
                // drain it to 0.
                SetHPRed();
                if(BreakSlider != null)
                SetBreak();
            }

            // The red bar never stays below the HP bar, so a rise in HP lifts it too.
            if (HPSlider.value > HPRedSlider.value)
            {
                HPRedSlider.value = HPSlider.value;
            }
        }

        public void SetHPRed()
        {
            if (!gameObject.GetActive()) { return; }
            // Stopping the previous drain leaves only one coroutine changing the red bar.
            if(HPCoroutine != null)
            {
                StopCoroutine(HPCoroutine);
            }
            HPCoroutine = SetHPRedCoroutine();
            StartCoroutine(HPCoroutine);

            //練習場だったら回復させる
            if (PhotonSingleton<BattleManager>.Instance.IsTrainingMode)
            {
                // In training mode the HP bar also starts refilling, alongside the red-bar drain.
                TrainingRecoveryHp();
            }
        }

        //HPバーがHPと一致するまで徐々に減らす
        IEnumerator SetHPRedCoroutine()
        {
            EndFlag = false;
            // The gap is split into 60 steps: red 0.8 and HP 0.2 give delta 0.01, so about 60
            // waits before the bar snaps to the HP value.
            float delta = (HPRedSlider.value - HPSlider.value) / 60f;

            while (HPRedSlider.value > HPSlider.value)
            {
                HPRedSlider.value -= delta;
                yield return Waits.Wait;
            }
            HPRedSlider.value = HPSlider.value;
            EndFlag = true;
        }

        public bool GetEndCoroutine()
        {
            return EndFlag;
        }

        /// <summary>
        /// 練習場モードで回復させる
        /// </summary>
        public void TrainingRecoveryHp()
        {
            // Started and stopped by name, so a repeated call restarts the refill rather than
            // running two.
            StopCoroutine("TrainingRecovery");
            StartCoroutine("TrainingRecovery");
        }
        /// <summary>
        /// 練習場モード回復用コルーチン
        /// </summary>
        /// <returns></returns>
        IEnumerator TrainingRecovery()
        {
            while (HPSlider.value < 1)
            {
                // From 0 the bar reaches 1 after about 100 steps of 0.01.
                HPSlider.value += 0.01f;
                yield return Waits.Wait;
            }
            yield break;
        }

        void SetBreak()
        {
            if (!gameObject.GetActive()) { return; }
            if (BreakCoroutine != null)
            {
                StopCoroutine(BreakCoroutine);
            }
            BreakCoroutine = SetBreakCoroutine();
            StartCoroutine(BreakCoroutine);
        }

        //ブレイクゲージがゼロになるまで徐々に減らす
        IEnumerator SetBreakCoroutine()
        {
            EndFlag = false;
            // The value drops by a sixtieth of its starting value each step; at 0 the loop is
            // skipped and the value is simply set to 0.
            float delta = BreakSlider.value / 60f;

            while (BreakSlider.value > 0)
            {
                BreakSlider.value -= delta;
                yield return Waits.Wait;
            }
            BreakSlider.value = 0;
            EndFlag = true;
        }

        public void SetBreakImageActive(bool isActive)
        {
            if (BreakImageObj != null)
            {
                BreakImageObj.SetActive(isActive);
            }
        }

        public void SetBreakSlider(float Value)
        {
            if (BreakSlider != null)
            {
                BreakSlider.value = Value;
            }
        }

        public void SetBreakSliderActive(bool flag)
        {
            if (BreakSlider != null)
            {
                BreakSlider.gameObject.SetActive(flag);
            }
        }

        /// <summary>
        /// タイミングゲージアクティブの切り替え用
        /// </summary>
        /// <param name="flag"></param>
        public void SetActive(bool flag)
        {
            if (HPSlider != null)
            {
                HPSlider.gameObject.SetActive(flag);
            }

            if (HPRedSlider != null)
            {
                HPRedSlider.gameObject.SetActive(flag);
            }

            if (BreakSlider != null)
            {
                //練習場でブレイク無効設定なら用
                if(PhotonSingleton<BattleManager>.Instance.IsTrainingMode && !Singleton<TrainingManager>.Instance.EnableBreak)
                BreakSlider.gameObject.SetActive(false);
                else
                BreakSlider.gameObject.SetActive(flag);
            }

            if (PlayerNum != null)
            {
                PlayerNum.gameObject.SetActive(flag);
            }

            if (Background == null) { return; }

            // The background turns white when shown and fully transparent when hidden.
            if (flag)
            {
                Background.color = Color.white;
            }
            else
            {
                Background.color = Color.clear;
            }

        }
    }
}
