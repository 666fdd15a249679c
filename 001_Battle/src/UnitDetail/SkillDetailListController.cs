/*
 * Builds a popup that explains skill icons and closes with an animation. On Start it wires the
 * close and back buttons, then fills two lists from prefabs: six attack effect entries, and
 * fifteen attack type, element and ailment entries. Either way of closing disables the back
 * button, plays the closing animation, waits half a second, re-enables the back button and
 * destroys the popup; only the close button path also removes the registered back-button event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UnitDetail
{
    public class SkillDetailListController : MonoBehaviour
    {
        //各ボタン
        public Button CloseButton;

        //動きのアニメーション
        public Animator Anim;


        //アイコン表示するところ
        public GameObject AtkTypeContent;
        public GameObject AtkEffectContent;

        //攻撃エフェクトのアイコン
        public GameObject SkillAtkEffectIconBasePre;

        //属性などのアイコン
        public GameObject SkillAtkTypeIconBasePre;
        

        void Start()
        {
            //閉じるボタンの処理
            SetButton();

            //攻撃エフェクトアイコンを出す
            CreateSkillAtkEffect();

            //属性アイコンを出す
            CreateSkillAtkType();
        }

        /// <summary>
        /// エフェクトアイコンを生成
        /// </summary>
        void CreateSkillAtkEffect()
        {
            // Builds six entries. Entry i gets its description text and a SPECIAL icon with id i +
            // 1, so ids 1 to 6 are loaded.
            string s = string.Empty;
            
            //エフェクトアイコン
            for(int i = 0; i < 6; ++i)
            {
                var instan = Instantiate(SkillAtkEffectIconBasePre);
                instan.transform.SetParent(AtkEffectContent.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(instan , Vector3.one);

                //idから
                if(i == 0)            {   s = "打ち上げ。";}
                else if (i == 1) { s = "地面追い打ち。"; }
                else if (i == 2) { s = "地面バウンド。"; }
                else if (i == 3) { s = "回転（きりもみ・大車輪）。"; }
                else if (i == 4) { s = "はりつけ。"; }
                else if (i == 5) { s = "ノックバック。"; }

                var script = instan.GetComponent<SkillListBaseIconControlle>();
                script.DetailText.text = s;
                StartCoroutine(script.LoadBaseIcon(i + 1, SkillListBaseIconControlle.SkillType.SPECIAL));
            }
        }

        void CreateSkillAtkType()
        {
            string s = string.Empty;
            int skillid = 0;

            //属性アイコン
            for(int i = 0; i < 15; ++i)
            {
                // Entries 0 to 9 use the type prefab and get only a text. Entries 10 to 14 use the
                // effect prefab and load a DEBUFF icon, with the ids set to 1, 2, 3, 11 and 4 in
                // that order.
                var instan = i >= 10 ? Instantiate(SkillAtkEffectIconBasePre) : Instantiate(SkillAtkTypeIconBasePre);
                instan.transform.SetParent(AtkTypeContent.transform);
                Singleton<GameUIManager>.Instance.InitRectTransform(instan , Vector3.one);

                //idから
                if(i == 0)            {   s = "無";}
                else if (i == 1) { s = "斬"; }
                else if (i == 2) { s = "砕"; }
                else if (i == 3) { s = "射"; }
                else if (i == 4) { s = "魔"; }
                else if(i == 5)            {   s = "炎";}
                else if (i == 6) { s = "水"; }
                else if (i == 7) { s = "風・大地"; }
                else if (i == 8) { s = "光"; }
                else if (i == 9) { s = "闇"; }
                else if (i == 10) { s = "毒"; skillid = 1; }
                else if (i == 11) { s = "麻痺"; skillid = 2; }
                else if (i == 12) { s = "氷結"; skillid = 3; }
                else if (i == 13) { s = "腐食"; skillid = 11; }
                else if (i == 14) { s = "火傷"; skillid = 4; }

                var script = instan.GetComponent<SkillListBaseIconControlle>();
                // Every entry gets the same suffix appended to its name.
                script.DetailText.text = s + "属性。";
                if(i >= 10)
                {
                    StartCoroutine(script.LoadBaseIcon(skillid, SkillListBaseIconControlle.SkillType.DEBUFF));
                    continue;
                }
            }
        }
        
        void SetButton()
        {
            //閉じるボタン(何度もタップしてしまうと連打扱いになるので、一度タップしたら無視する処理を入れる)
            CloseButton.OnClickAsObservable()
                .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Subscribe(_ =>
            {
                //バックボタンの無効化
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                // The back button is kept disabled until the animation has finished, then the
                // back-button event is removed and the back button re-enabled before the object is
                // destroyed.
                DestroyPopup(() =>
                    {
                        //バックボタンの登録解除
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        //バックボタンの有効化
                        Singleton<BackButtonManager>.Instance.SetEneble(true);
                        //破棄
                        Destroy(gameObject);
                    });
            });

            //バックボタンの設定
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                //バックボタンの無効化
                Singleton<BackButtonManager>.Instance.SetEneble(false);

                // This path re-enables the back button and destroys the popup without calling
                // DeleteLastEvent.
                DestroyPopup(() =>
                {
                    //バックボタンの有効化
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    //破棄
                    Destroy(gameObject);
                });
            });
        }

        /// <summary>
        /// ポップアップを破棄
        /// </summary>
        void DestroyPopup(System.Action action)
        {
            //破棄処理
            StartCoroutine(DestroyPopupCoroutine(action));
        }

        IEnumerator DestroyPopupCoroutine(System.Action action)
        {
            //アニメーション
            Anim.SetBool("PopupFlag", false);

            // The wait gives the closing animation half a second in scaled time. Destroying the
            // object sooner would cut the animation short.
            yield return new WaitForSeconds(0.5f);

            action();
        }
        
    }
}
