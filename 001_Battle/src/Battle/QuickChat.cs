/*
 * One quick-chat balloon button: a click does nothing unless the battle UI's quick-chat flag reads
 * true, and otherwise passes the stored Num to the Action callback that QuickChatController.Init
 * assigns.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using CriWare;

namespace Battle
{
    /// <summary>
    /// 吹き出し一つ分のクラス
    /// </summary>
    public class QuickChat : MonoBehaviour
    {
        public Button button;

        /// <summary>
        /// Set by QuickChatController.Init to the balloon's array index and sent unchanged on
        /// click.
        /// </summary>
        public int Num;

        public System.Action<int> Action;

        private void Awake()
        {
            //クリック時のメソッド登録
            button.OnClickAsObservable().Subscribe(_ =>{
                ClickButton();
                });
        }

        public void ClickButton()
        {
            if (!Singleton<BattleUIController>.Instance.GetQuickChatAnimaFlag()) { return; }
            //クリック時にNumに保存したchatのシステム番号を送信
            if (Action != null)
            {
                Action(Num);
            }
        }
    }
}
