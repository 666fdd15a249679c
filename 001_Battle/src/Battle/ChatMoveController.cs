/*
 * Shows at most one chat balloon per ally, keyed by view ID, each made from ChatPre and set to
 * follow that ally's object. Each ally's hidden state is kept in noActiveID apart from the
 * balloons, so a balloon made while its ally is hidden starts hidden. Each frame the whole
 * container moves off screen while the local actor has GradeUpBlind outside an ultimate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// 吹き出しの位置を管理するクラス 
    /// </summary>
    public class ChatMoveController : MonoBehaviour
    {
        /// <summary>
        /// 吹き出し用プレハブ
        /// </summary>
        public GameObject ChatPre;

        /// <summary>
        /// Latest balloon per ally view ID. An entry can point to a destroyed balloon, which
        /// Unity's null check treats as null.
        /// </summary>
        private Dictionary<int, GameObject> chat = new Dictionary<int, GameObject>();
        /// <summary>
        /// View IDs whose balloons are hidden. An ID stays here even while the ally has no balloon.
        /// </summary>
        private List<int> noActiveID = new List<int>();
        private Vector3 basePosition;

        // Start is called before the first frame update
        private void Start()
        {
            // Saved so Update can put the container back after hiding it.
            this.basePosition = this.transform.localPosition;
        }

        // Update is called once per frame
        private void Update()
        {
            if (PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind) &&
                !PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                // The container is moved far outside the canvas instead of deactivated, so the
                // balloons keep running.
                this.transform.localPosition = new Vector3(9999, 9999, 0);
            }
            else
            {
                this.transform.localPosition = this.basePosition;
            }
        }

        /// <summary>
        /// 吹き出し表示
        /// </summary>
        /// <param name="allyViewID">味方ViewID</param>
        /// <param name="color">吹き出しの文字の色</param>
        /// <param name="text">表示テキスト</param>
        public void InitMoveChat(int allyViewID, Color32 color, string text)
        {
            //既に以前の吹き出しが表示されているならば、破壊する
            if (this.chat.ContainsKey(allyViewID) && this.chat[allyViewID] != null)
            {
                // The old balloon is destroyed before the ally is checked, so a missing ally ends
                // up with no balloon.
                GameObject.Destroy(this.chat[allyViewID]);
            }

            if (null == PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(allyViewID))
            {
                return;
            }

            if (null == PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(allyViewID).gameObject)
            {
                return;
            }

            GameObject obj = GameObject.Instantiate(this.ChatPre);
            obj.transform.SetParent(this.transform);
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<ChatBalloonController>().SetMessage(text, color, 0);
            obj.GetComponent<BattleChatMove>().Init(
                PhotonSingleton<BattleSyncDataManager>.Instance.GetAllyActor(allyViewID).gameObject,
                Singleton<BattleUIController>.Instance.GetCanvasSize());

            // Replaces the entry, so only the newest balloon is tracked per ally.
            if (chat.ContainsKey(allyViewID))
            {
                chat[allyViewID] = obj;
            }
            else
            {
                chat.Add(allyViewID, obj);
            }

            // Applies a hide that was requested before this balloon existed.
            if(noActiveID.Contains(allyViewID) == true)
            {
                this.SetActiveChat(allyViewID, false);
            }
        }


        /// <summary>
        /// チャットの表示設定
        /// </summary>
        /// <param name="viewid">view ID</param>
        /// <param name="active">active判定</param>
        public void SetActiveChat(int viewid, bool active)
        {
            // Both hiding and showing update noActiveID first, then apply the change to the
            // current balloon if there is one.
            if(!active)
            {
                if(!noActiveID.Contains(viewid))
                {
                    noActiveID.Add(viewid);
                }
                if (chat.ContainsKey(viewid) && chat[viewid] != null)
                {
                    chat[viewid].GetComponent<BattleChatMove>().SetActive(active);
                }
            }
            else
            {
                if (noActiveID.Contains(viewid) == true)
                {
                    noActiveID.Remove(viewid);
                }
                if (chat.ContainsKey(viewid) && chat[viewid] != null)
                {
                    chat[viewid].GetComponent<BattleChatMove>().SetActive(active);
                }
            }

        }
    }
}
