/*
 * Shows one of several circle objects on a lobby actor to mark its slot, with MyNum holding the
 * index of the circle shown. SetUI or SetUpdate arms a per-frame check. For Blue party actors,
 * that check asks BattleLobbyDataManager for the owner's player number and switches the visible
 * circle when the number changes. The check then clears the flag. FixedUpdate separately keeps NPC
 * actors on a circle derived from their party type and the room's player count.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;

namespace BattleLobby
{
    public class BattleLobbyUserCircleController : MonoBehaviour
    {
        /// <summary>
        /// Indexed by slot number without bounds checks in the Update pass or SetUI, so every index
        /// computed there has to fall inside this array.
        /// </summary>
        public GameObject[] Circle = new GameObject[4];
        int MyNum;

        /// <summary>
        /// Looked up on the parent each time it is read, so this component has to sit directly
        /// under the Actor's object.
        /// </summary>
        private Actor MyActor
        {
            get
            {
                return transform.parent.GetComponent<Actor>();
            }
            set
            {
                value = transform.parent.GetComponent<Actor>();
            }
        }

        bool IsInit;

        void Awake()
        {
            this.UpdateAsObservable()
                .Where(x => IsInit)
                .TakeUntilDestroy(this)
                .Subscribe((_) =>
                {
                    // When the battle has started, the player is leaving or no room is joined, the
                    // pass returns before IsInit is cleared, so the check repeats on later frames
                    // until it can get through.
                    if (PhotonSingleton<BattleLobbyManager>.Instance.IsBattleStart || PhotonSingleton<BattleLobbyManager>.Instance.IsLeave || !PhotonSingleton<BattleLobbyManager>.Instance.InRoom || MyActor == null)
                        return;

                    if (MyActor.photonView == null || MyActor.photonView.owner == null)
                        return;
                    if (MyActor.Status.PartyType == PartyType.Blue)
                    {
                        int tempMyNum = MyNum;
                        if (Singleton<BattleLobbyDataManager>.Instance != null)
                        {
                            MyNum = Singleton<BattleLobbyDataManager>.Instance.GetMyPlayerNum(MyActor.photonView.owner.ID);
                        }
                        // Circles are redrawn only when the lookup yields a different number from
                        // the one already shown; if the data manager is missing, MyNum stays as it
                        // was and nothing changes.
                        if (tempMyNum != MyNum)
                        {

                            for (int i = 0; i < Circle.Length; i++)
                            {
                                Circle[i].SetActive(false);
                            }
                            Circle[MyNum].SetActive(true);
                        }

                    }
                    IsInit = false;

                    
                }
                ).AddTo(this);
        }

        public void SetUpdate()
        {
            IsInit = true;
        }

        /// <summary>
        /// Unlike UpdateUI, this turns the given circle on without turning the others off.
        /// </summary>
        public void SetUI(int num)
        {
            MyNum = num;
            Circle[num].SetActive(true);
            IsInit = true;
        }

        public void UpdateUI(int num)
        {
            MyNum = num;
            for (int i = 0; i < Circle.Length; i++)
            {
                Circle[i].SetActive(false);
            }
            Circle[num].SetActive(true);

        }

        private void FixedUpdate()
        {
            if (MyActor != null && MyActor.ModelTransform != null && MyActor.photonView != null && MyActor.photonView.owner != null)
            {
                if (MyActor.Status.PartyType == PartyType.NPC_A || MyActor.Status.PartyType == PartyType.NPC_B || MyActor.Status.PartyType == PartyType.NPC_C)
                {
                    // The index is the party type's numeric value plus the player count minus one;
                    // for example, a value of 3 with two players gives 4, which with four circles
                    // is clamped to index 3.
                    if (MyNum != Convert.ToInt32(MyActor.Status.PartyType + PhotonNetwork.playerList.Length - 1))
                    {
                        int refNum = Convert.ToInt32(MyActor.Status.PartyType + PhotonNetwork.playerList.Length - 1);
                        if (Convert.ToInt32(MyActor.Status.PartyType + PhotonNetwork.playerList.Length - 1) >= Circle.Length)
                        {
                            refNum = Circle.Length - 1;
                        }

                        UpdateUI(refNum);
                    }
                }
            }
        }
    }
}
