/*
 * One skill-name label. SetData sets the text, stores the callback and starts a timer. The timer
 * waits ViewingTime seconds, fades the frame and text over DestroyTime seconds and then invokes
 * the callback so SkillNameController can destroy the label. SetFlag pushes the current sibling
 * index to the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    /// <summary>
    /// スキル名一つ分のクラス
    /// </summary>
    public class SkillNameInfoController : MonoBehaviour
    {

        [SerializeField]
        private Image FrameImage;

        [SerializeField]
        private Text SkillNameText;

        [SerializeField]
        private Animator MoveAnimator;

        UnityEngine.Events.UnityAction Action;

        [SerializeField]
        private float ViewingTime = 3f;

        [SerializeField]
        private float DestroyTime = 0.3f;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// スキル名表示ゲームオブジェクトに必要データをセットする
        /// </summary>
        /// <param name="skillName"></param>
        /// <param name="action"></param>
        public void SetData(string skillName, UnityEngine.Events.UnityAction action)
        {
            SkillNameText.text = skillName;
            Action = action;
            StartCoroutine(TimeCount());
        }

        /// <summary>
        /// 表示する時間を計測する
        /// IEnumerator
        /// </summary>
        /// <returns></returns>
        private IEnumerator TimeCount()
        {
            float timeCount = 0;
            // Counts scaled frame time, so with the default of 3 the label stays fully opaque for
            // about 3 seconds.
            while (timeCount < ViewingTime)
            {
                timeCount += Time.deltaTime;
                yield return 0;
            }

            timeCount = 0;
            while (timeCount < DestroyTime)
            {
                timeCount += Time.deltaTime;
                // Alpha falls linearly: with DestroyTime 0.3, after 0.15 seconds the ratio and the
                // alpha are both 0.5, and RGB is kept.
                float ratio = timeCount / DestroyTime;
                float alpha = 1 - ratio;
                FrameImage.color = new Color(FrameImage.color.r, FrameImage.color.g, FrameImage.color.b, alpha);
                SkillNameText.color = new Color(SkillNameText.color.r, SkillNameText.color.g, SkillNameText.color.b, alpha);
                yield return 0;
            }

            // The loop exits only once timeCount reaches DestroyTime, so the callback runs once,
            // after the fade.
            if (timeCount >= DestroyTime)
            {
                Action.Invoke();
            }
        }

        /// <summary>
        /// アニメーションフラグの変更
        /// </summary>
        public void SetFlag()
        {
            // Index 0 is the first sibling, where SkillNameController places the newest label.
            int Index = transform.GetSiblingIndex();
            MoveAnimator.SetInteger("SkillNameFlag", Index);
        }
    }
}
