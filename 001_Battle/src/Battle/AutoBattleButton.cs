/*
 * Toggles the battle auto-play mode from a UI button, keeping the current state in an animator
 * bool and passing it on to the battle manager, to PlayerPrefs and to the mouse image. Each click
 * flips the mode through SetAutoButton. SetStartAnimation sets the initial look and also picks
 * which animator state to play.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    public class AutoBattleButton : MonoBehaviourCustom
    {
        public Button AutoButton;
        public Image ButtonImage;
        public Animator ButtonAnima;
        public Sprite[] Sprite;
        /// <summary>
        /// Animator bool that is read back on each click. Both setters write the inverse of the
        /// flag they receive, so it holds the mode the next click will switch to.
        /// </summary>
        private string flagName = "ActionBtnFlag";

        void Awake()
        {
            // Trace: after SetAutoButton(true) the bool is false. A click then sets IsAutoMode to
            // false, saves 0, and calls SetAutoButton(false), which makes the bool true, so the
            // following click turns auto back on.
            AutoButton.OnClickAsObservable().Subscribe(_ =>
            {
                PhotonSingleton<BattleManager>.Instance.IsAutoMode = GetAutoButtonFlag();
                PhotonSingleton<BattleManager>.Instance.SetLastControlTime();
                // Saved as 1 for auto and 0 for manual.
                PlayerPrefs.SetInt("AutoBtnFlag", PhotonSingleton<BattleManager>.Instance.IsAutoMode ? 1 : 0);
                SetAutoButton(GetAutoButtonFlag());
            });
        }

        private bool GetAutoButtonFlag()
        {
            return ButtonAnima.GetBool(flagName);
        }

        /// <summary>
        /// 初期フラグの設定,表示非表示設定
        /// </summary>
        /// <param name="flag"></param>
        public void SetStartAnimation(bool flag)
        {
            // With auto on and no pad active, the mouse image is forced visible. With auto off it
            // follows the pad setting. With auto on and a pad active it is left as it was.
            if (Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive == false && flag == true)
            {
                Singleton<BattleUIController>.Instance.SetImageActiveMouse(true);
            }
            else if (flag == false)
            {
                Singleton<BattleUIController>.Instance.SetImageActiveMouse(Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive);
            }
            ButtonAnima.SetBool(flagName, !flag);
            // Index 1 is the auto-on sprite and index 0 the auto-off one, so the array needs at
            // least two entries.
            ButtonImage.sprite = Sprite[!flag ? 0 : 1];
            // Plays the empty state on layer 0 while auto is on and the loop state while it is
            // off.
            if (flag)
            {
                ButtonAnima.Play("ActionBtnEmpty", 0);
            }
            else
            {
                ButtonAnima.Play("ActionBtnLoop", 0);
            }
        }

        /// <summary>
        /// 自動操作状態の設定
        /// </summary>
        /// <param name="flag"></param>
        public void SetAutoButton(bool flag)
        {
            //オートをオフにしているにもかかわらず、マウスが表示状態の場合
            if (Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive == false && flag)
            {
                Singleton<BattleUIController>.Instance.SetImageActiveMouse(true);
            }
            //自動でないとき
            else if (!flag)
            {
                Singleton<BattleUIController>.Instance.SetImageActiveMouse(Singleton<GameDataManager>.Instance.prefsData.BattlePrefs.isPadActive);
            }
            ButtonImage.sprite = Sprite[!flag ? 0 : 1];
            ButtonAnima.SetBool(flagName, !flag);
        }

        public void SetActive(bool flag)
        {
            gameObject.SetActive(flag);
        }

        /// <summary>
        /// Shows the button in the auto-off look but not interactable, so clicks on it are ignored.
        /// </summary>
        public void TutorialAutoButton()
        {
            gameObject.SetActive(true);
            AutoButton.interactable = false;
            ButtonImage.sprite = Sprite[0];
        }
    }
}
