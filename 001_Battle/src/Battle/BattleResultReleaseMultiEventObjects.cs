/*
 * Shows released quests as a list popup and reports its closing to the caller. Init runs as a
 * coroutine: it plays a sound, adds one QuestNameBase row per multi quest name and then per event
 * quest name, and waits 0.7 seconds. It then wires two close paths, and each destroys the popup
 * and invokes the caller's action. The coroutine ends right after this wiring, so the caller waits
 * on the action, not on Init.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Battle
{
    /// <summary>
    /// イベントクエスト解放表示の処理
    /// </summary>
    public class BattleResultReleaseMultiEventObjects : MonoBehaviour
    {
        public GameObject QuestNameBase;
        public UnityEngine.UI.Button OKBtn;

        public GameObject Content;
        public Animator Anim;
        public OnEventWaitAnimator closeAnim;

        /// <summary>
        /// action is what ends the caller's wait; both close paths invoke it.
        /// </summary>
        public IEnumerator Init(UnityEngine.Events.UnityAction action)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.BattleSystemSE.MissionAllClear);
            // Multi quest rows come first and show the multi icon; event rows follow and show the
            // event icon.
            for(int i = 0; i < Singleton<BattleResultDataController>.Instance.ReleaseMultiQuestData.nameList.Count; i++)
            {
                var obj = Instantiate(QuestNameBase);
                var rt = obj.GetComponent<RectTransform>();
                rt.SetParent(Content.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector3.zero;
                var com = obj.GetComponent<BattleResultReleaseQuestBaseObjects>();
                com.NameText.text = Singleton<BattleResultDataController>.Instance.ReleaseMultiQuestData.nameList[i];
                com.MultiIconObj.SetActive(true);
                com.EventIconObj.SetActive(false);
            }
            
            for(int i = 0; i < Singleton<BattleResultDataController>.Instance.ReleaseEventQuestData.nameList.Count; i++)
            {
                var obj = Instantiate(QuestNameBase);
                var rt = obj.GetComponent<RectTransform>();
                rt.SetParent(Content.transform);
                rt.localPosition = Vector3.zero;
                rt.localScale = Vector3.one;
                rt.sizeDelta = Vector3.zero;
                var com = obj.GetComponent<BattleResultReleaseQuestBaseObjects>();
                com.NameText.text = Singleton<BattleResultDataController>.Instance.ReleaseEventQuestData.nameList[i];
                com.MultiIconObj.SetActive(false);
                com.EventIconObj.SetActive(true);
            }

            // Clicks made before this delay are not observed.
            yield return new WaitForSeconds(0.7f);
            // First() lets the OK button close the popup once; clicks count only with fewer than
            // two touches and Escape not held. AddTo(this) ties the subscription to this
            // component.
            OKBtn.OnClickAsObservable()
                .Where(x => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
                .First()
                .Subscribe(_ =>
                {
                    // Cleanup and action run in the callback passed to closeAnim for the PopupFlag
                    // bool, and the back-button list is cleared first.
                    closeAnim.WaitBooleanEndEvent("PopupFlag",false,() =>
                    {
                        Singleton<BackButtonManager>.Instance.ButtonListClear();
                        Destroy(gameObject);
                        action.Invoke();
                    }); 
                })
                .AddTo(this);
            // Back-button close path: it destroys the popup and invokes action directly, without
            // the close animation or clearing the back-button list.
            Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
            {
                Destroy(gameObject);
                action.Invoke();
            }, null);
        }
    }
}
