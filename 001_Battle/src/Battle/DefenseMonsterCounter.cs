/*
 * Shows a floating hit counter over an enemy, drawn with up to three digit sprites. Start finds
 * the digit renderers under the "master" child, gives each material the shared digit color and
 * alpha textures, and draws the first value. Once SetActor supplies an actor, LateUpdate hides the
 * counter outside battle and redraws it only when the tracked count changes. A unit base ID of 114
 * reads the AI's HitCount and also tints the digits as the count grows; any other enemy reads
 * HitCountInDefence.
 */
using UnityEngine;

namespace Battle
{
    public class DefenseMonsterCounter : MonoBehaviourCustom
    {
        private Actor actor = null;

        private Animation myAnim = null;
        private GameObject master = null;

        private bool isLightDefender = false;

        private Vector3 calcVec3 = Vector3.zero;

        private int currentCount = 0;

        private SpriteRenderer digit1Renderer;
        private SpriteRenderer digit2Renderer;
        private SpriteRenderer digit3Renderer;
        private Color32 digitsColor;

        void Start()
        {
            myAnim = GetComponent<Animation>();
            master = transform.Find("master").gameObject;
            var digit1 = transform.Find("master/digit_01");
            digit1Renderer = digit1.GetComponent<SpriteRenderer>();
            digit1.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.CE28DigitsColor);
            digit1.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.CE28DigitsAlpha);
            var digit2 = transform.Find("master/digit_02");
            digit2Renderer = digit2.GetComponent<SpriteRenderer>();
            digit2.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.CE28DigitsColor);
            digit2.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.CE28DigitsAlpha);
            var digit3 = transform.Find("master/digit_03");
            digit3Renderer = digit3.GetComponent<SpriteRenderer>();
            digit3.GetComponent<Renderer>().material.SetTexture("_MainTex", Singleton<BattleEffectManager>.Instance.CE28DigitsColor);
            digit3.GetComponent<Renderer>().material.SetTexture("_AlphaTex", Singleton<BattleEffectManager>.Instance.CE28DigitsAlpha);
            SetDigits();
        }

        /// <summary>
        /// Status is cast to EnemyActorStatus, so the actor must be an enemy.
        /// </summary>
        public void SetActor(Actor actor)
        {
            this.actor = actor;

            isLightDefender = (int)((EnemyActorStatus)actor.Status).UnitBaseID == 114 ? true : false;
        }

        void LateUpdate()
        {
            // Nothing updates until SetActor has been called.
            if (actor == null) return;

            if (!PhotonSingleton<BattleManager>.Instance.InBattle)
            {
                master.SetActive(false);
            }
            else
            {
                master.SetActive(true);
            }

            // Comparing against the cached count means the animation restarts only when the count
            // actually changes.
            if (isLightDefender)
            {
                if (currentCount == actor.AI.HitCount) return;
                currentCount = actor.AI.HitCount;
            }else{
                if (currentCount == actor.HitCountInDefence) return;
                currentCount = actor.HitCountInDefence;
            }

            SetDigits();
        }

        void SetDigits()
        {
            // Rewinds the default clip and plays it again on every redraw.
            myAnim[myAnim.clip.name].time = 0f;
            myAnim.Play(myAnim.clip.name);
            // Any count of 100 or more is drawn as 1, 0, 0 and shifted 0.4 to the right. This
            // branch returns early, so the tint step below is not run for it.
            if (currentCount >= 100)
            {
                digit3Renderer.gameObject.SetActive(true);
                digit3Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[1];
                digit2Renderer.gameObject.SetActive(true);
                digit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[0];
                digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[0];
                calcVec3.Set(0.4f, 0, 0);
                transform.localPosition = calcVec3;
                return;
            }
            else if (10 <= currentCount)
            {
                digit3Renderer.gameObject.SetActive(false);
                digit2Renderer.gameObject.SetActive(true);
                digit2Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[(int)currentCount / 10];
                digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[(int)currentCount % 10];
                calcVec3.Set(0.2f, 0, 0);
                transform.localPosition = calcVec3;
            }
            else
            {
                // A single digit is drawn in the ones renderer at the local origin.
                digit3Renderer.gameObject.SetActive(false);
                digit2Renderer.gameObject.SetActive(false);
                digit1Renderer.sprite = Singleton<BattleEffectManager>.Instance.CE28Digits[(int)currentCount];
                transform.localPosition = Vector3.zero;
            }
            if (isLightDefender)
            {
            SetDigitsColor();
            }
        }

        /// <summary>
        /// Red and alpha stay at 255. Up to 50, green falls from 255 to 215 and blue from 255 to
        /// 66; from 51 to 99, green falls from 215 toward 66 while blue stays 66. For example, 25
        /// gives green 235 and blue 160, and 75 gives green 140.
        /// </summary>
        private void SetDigitsColor()
        {
            digitsColor.r = (byte)255;
            digitsColor.a = (byte)255;

            if (currentCount <= 50)
            {
                digitsColor.g = (byte)(255 - (40 * (currentCount * 2) * 0.01f));
                digitsColor.b = (byte)(255 - (189 * (currentCount * 2) * 0.01f));
            }
            else if (currentCount >= 100)
            {
                digitsColor.g = (byte)66;
                digitsColor.b = (byte)66;
            }
            else
            {
                digitsColor.g = (byte)(215 - (149 * ((currentCount - 50) * 2) * 0.01f));
                digitsColor.b = (byte)66;
            }

            digit1Renderer.color = digitsColor;
            digit2Renderer.color = digitsColor;
            digit3Renderer.color = digitsColor;
        }
    }
}
