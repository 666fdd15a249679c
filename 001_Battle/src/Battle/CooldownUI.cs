/*
 * Drives one skill button's cooldown display. That display is a fill image that shrinks as the
 * recast elapses, a colour or monochrome face, animator flags, and whether the button accepts
 * clicks. SetCooldown sets the fill from the elapsed and total recast times, and SetSpAttackAnima
 * positions the button and gates its raycasts. InteractableButton enables or disables the button,
 * RockImage locks it, and Init undoes the lock. SetWaitImage swaps the waiting visuals and records
 * the branch flag that RecastSkill later reads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// クールダウン中のクールに対するクラス
    /// </summary>
    public class CooldownUI : MonoBehaviour
    {
        /// <summary>
        /// リキャストを表示するアイコン
        /// </summary>
        public Image CooldownImage;
        public Animator anima;
        public IEnumerator CooldownCoroutine;

        public int SkillNum;

        /// <summary>
        /// Button position set by SetSpAttackAnima, clamped to zero or more. Only position 1 lets
        /// the button take clicks.
        /// </summary>
        private int Num = 0;

        public CanvasGroup Group;

        public GameObject ColorImage;
        public GameObject MonochromeImage;
        public GameObject NormalImage;
        public GameObject WaitImage;
        public GameObject WaitEndEffect;

        public Sprite[] MonoSprite;

        /// <summary>
        /// リキャスト状態のリセットボタンの可能状態
        /// </summary>
        private bool Interactable = true;

        /// <summary>
        /// Set by RockImage. While it is true, InteractableButton ignores every call, so only Init
        /// clears the lock.
        /// </summary>
        private bool isRock = false;
        /// <summary>
        /// Last value passed to SetWaitImage. When it is set, RecastSkill keeps the colour face
        /// during a cooldown.
        /// </summary>
        private bool isBranch = false;



        public void SetCooldown(int time, int recastTime)
        {
            RecastSkill(time, recastTime);
        }

        /// <summary>
        /// タイマーを終了し画面の表示リセットを行う
        /// </summary>
        public void StopCooldown()
        {
            CooldownImage.fillAmount = 0;
            SetCooldownImage(true);
        }

        public void Init()
        {
            CooldownImage.fillAmount = 0;
            MonochromeImage.GetComponent<Image>().sprite = MonoSprite[0];
            // isRock must be cleared before InteractableButton(true), which would otherwise return
            // without doing anything.
            isRock = false;
            InteractableButton(true);
        }

        public void RockImage()
        {
            // The button is disabled before isRock is set, because InteractableButton would be
            // ignored afterwards.
            InteractableButton(false);
            isRock = true;
            MonochromeImage.GetComponent<Image>().sprite = MonoSprite[1];
        }

        /// <summary>
        /// Advances one step per Waits.Wait yield rather than per second, and holds still while the
        /// battle is not in progress. For example, time 4 shows fill 1, 0.75, 0.5 and 0.25, then 0
        /// with the colour face.
        /// </summary>
        IEnumerator Recast(int time)
        {
            SetCooldownImage(false);
            anima.SetBool("CoolTimeFlag", false);

            int CooldownTime = 0;

            while (CooldownTime < time)
            {
                CooldownImage.fillAmount = 1 - (float)CooldownTime / (float)time;

                while(!PhotonSingleton<BattleManager>.Instance.InBattle)
                {
                    yield return Waits.Wait;
                }

                yield return Waits.Wait;
                CooldownTime = CooldownTime + 1;
            }
            CooldownImage.fillAmount = 0;
            anima.SetBool("CoolTimeFlag", true);
            SetCooldownImage(true);

        }

        private void RecastSkill(int time, int recastTime)
        {
            // time is how much of recastTime has passed: time 3 of 10 leaves a fill of 1 - 0.3 =
            // 0.7. A time at or above recastTime shows the ready state.
            if (recastTime > time)
            {
                SetCooldownImage(isBranch ? true : false);
                anima.SetBool("CoolTimeFlag", false);

                CooldownImage.fillAmount = 1 - ((float)time / (float)recastTime);
            }
            else
            {
                CooldownImage.fillAmount = 0;
                anima.SetBool("CoolTimeFlag", true);
                SetCooldownImage(true);
            }
        }

        public void SetSpAttackAnima(int Attacknum)
        {
            // For example, SkillNum 3 with Attacknum 2 gives 1, the only position that can take
            // clicks. Attacknum 4 gives -1, which is clamped to 0.
            Num = SkillNum - Attacknum;
            if (Num < 0)
            {
                Num = 0;
            }
            anima.SetInteger("SpecialBtnPosFlag", Num);
            SetButtonActive();
        }

        private void SetButtonActive()
        {
            if (Num == 1)
            {
                Group.blocksRaycasts = (Interactable) ? true : false;
            }
            else
            {
                Group.blocksRaycasts = false;
            }
        }

        private void SetCooldownImage(bool flag)
        {
            ColorImage.SetActive(flag);
            MonochromeImage.SetActive(!flag);
        }

        public void InteractableButton(bool flag)
        {
            if (isRock)
            {
                return;
            }

            Interactable = flag;
            SetCooldownImage(flag);
            SetButtonActive();
        }

        public void SetWaitImage(bool isWait, bool isBranch)
        {
            if (WaitImage != null)
            {
                WaitImage.SetActive(isWait);
            }

            if (WaitEndEffect != null && NormalImage != null)
            {
                // The end effect turns off when waiting starts. It turns on when a wait ends only
                // if NormalImage was hidden, so it does not replay when the button is already in
                // the normal state. NormalImage is checked here before it is changed below.
                if(!NormalImage.GetActive() || isWait)
                {
                    WaitEndEffect.SetActive(!isWait);
                }
                NormalImage.SetActive(!isWait);
            }

            // The branch state shows the colour face and hides the fill overlay. Otherwise the
            // colour face appears only when the fill is empty.
            if (isBranch)
            {
                SetCooldownImage(true);
                CooldownImage.gameObject.SetActive(false);
            }
            else
            {
                SetCooldownImage(CooldownImage.fillAmount == 0 ? true : false); 
                CooldownImage.gameObject.SetActive(true);
            }

            this.isBranch = isBranch;
        }

        public void RecastAll()
        {
        }
    }
}
