/*
 * Wires up the quick-chat panel: Init gives each balloon its index as Num, the icon at the same
 * index and QuickChatPush as callback, and makes the toggle flip the Animator bool QuickChatFlag.
 * A balloon click sends its index through BattleManager.QuickChatBalloon and flips the flag again,
 * and GetQuickChatAnimaFlag reads it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using CriWare;

namespace Battle
{
    /// <summary>
    /// 吹き出し管理クラス
    /// </summary>
    public class QuickChatController : MonoBehaviour
    {
        /// <summary>
        /// 吹き出しオブジェクト保存用
        /// </summary>
        public QuickChat[] chatButton;

        /// <summary>
        /// ボタンを押すと吹き出しが出るトグル
        /// </summary>
        public Button QuickChatTggle;

        public Animator Anima;

        private void Start()
        {

        }

        /// <summary>
        /// モデルデータとの紐づけと初期化
        /// </summary>
        public void Init()
        {
            int i = 0;
            // i and j advance together, so balloon 0 gets icon 0 and Num 0; QuickChatIcons needs
            // at least as many entries as chatButton.
            for(int j = 0;j< chatButton.Length; j++)
            {
                chatButton[j].Num = i;
                chatButton[j].Action = QuickChatPush;
                chatButton[j].GetComponent<RawImage>().texture
                    = Singleton<BattleEffectManager>.Instance.QuickChatIcons[i];
                i++;
            }
            QuickChatTggle.OnClickAsObservable().Subscribe(_ =>
            {
                Anima.SetBool("QuickChatFlag", !Anima.GetBool("QuickChatFlag"));
            });
        }

        public void QuickChatPush(int num)
        {
            //メッセージRPC
            PhotonSingleton<BattleManager>.Instance.QuickChatBalloon(num);
            Anima.SetBool("QuickChatFlag", !Anima.GetBool("QuickChatFlag"));
        }

        public bool GetQuickChatAnimaFlag()
        {
            return Anima.GetBool("QuickChatFlag");
        }
    }
}
