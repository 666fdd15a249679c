/*
 * Shows one party member of another player in the lobby, reading the name, stamina, multi rank,
 * unit and job icons and rarity stars from the Photon player's custom properties through lobbyStr.
 * Init clears eventResources and adds a per-frame check that disables all four buttons while
 * BattleLobbyManager reports ready. It then fills the display for the given PartyType and calls
 * BtnInit, which adds a per-frame visibility check for the master-only buttons and the click
 * subscriptions. Every subscription ends when the component is disabled or destroyed, so the
 * buttons respond again only after a fresh Init.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;

namespace BattleLobby
{
	public class BattleLobbyOtherUserDetailController : MonoBehaviour
	{
		public Text UserNameText;
		public Text StaminaText;
		public Text MultiRankText;
		public RawImage UnitIcon;
		public RawImage JobIcon;
		public GameObject[] Rare = new GameObject[4];
		public Button DetailBtn;
		public Button AppointmentLeaderBtn;
		public Button SendFriendBtn;
		public Button KickBtn;
		public int playerID;
		public long unitUniqueId;
		public GameObject nowPopup;
		LobbyString lobbyStr;

		/// <summary>
		/// Holds the per-frame and button subscriptions; cleared at the start of each Init.
		/// </summary>
		private CompositeDisposable eventResources = new CompositeDisposable();

		void Awake()
		{
			lobbyStr = new LobbyString ();
		}
		public void Init (PhotonPlayer player, PartyType type)
		{
			// Clearing first disposes the subscriptions from an earlier Init, so calling Init
			// again does not stack duplicate per-frame checks or click handlers.
			eventResources.Clear();
			this.UpdateAsObservable().TakeUntilDestroy(this).TakeUntilDisable(this).Subscribe(_ => 
				{
					if (PhotonSingleton<BattleLobbyManager>.Instance.IsReady)
					{
						DetailBtn.interactable = false;
						AppointmentLeaderBtn.interactable = false;
						SendFriendBtn.interactable = false;
						KickBtn.interactable = false;
					}
					else
					{
						DetailBtn.interactable = true;
						AppointmentLeaderBtn.interactable = true;
						SendFriendBtn.interactable = true;
						KickBtn.interactable = true;
					}
				}
				).AddTo(this.eventResources);
			playerID = player.ID;
			int unitID=0;
			int skinID = 0;
			// A PartyType not listed here leaves unitID and skinID at 0 and unitUniqueId
			// unchanged, so the master data lookups below use the key "0".
			switch (type)
			{
			case PartyType.LeaderUnit:
				unitID = (int)lobbyStr.GetPlayerLeaderUnit (player.customProperties);
				unitUniqueId = lobbyStr.GetPlayerUnitUniqueID (player.customProperties);
				skinID = lobbyStr.GetPlayerUnitSkinID (player.customProperties);
				// Only a leader unit shows the friend request button; the NPC slots hide it.
				SendFriendBtn.gameObject.SetActive (true);
				break;
			case PartyType.NPC_A:
			case PartyType.NPC_B:
			case PartyType.NPC_C:
				unitID = (int)lobbyStr.GetPlayerNPCUnitID (player.customProperties, type);
				unitUniqueId = lobbyStr.GetPlayerNPCUnitUniqueID (player.customProperties, type);
				skinID = lobbyStr.GetPlayerNPCSkinID (player.customProperties, type);
				SendFriendBtn.gameObject.SetActive (false);
				break;
			}
			UserNameText.text = player.name;
			StaminaText.text = lobbyStr.GetPlayerStamina(player.customProperties).ToString();
			MultiRankText.text = lobbyStr.GetPlayerMultiRank(player.customProperties).ToString();

			// Only the first child of each icon is destroyed, which removes the previous icon
			// before a new one is loaded.
			if(UnitIcon.transform.childCount > 0)
			{
				Transform deleteTrans = UnitIcon.transform.GetChild (0);
				if(deleteTrans != null)
				{
					Destroy (deleteTrans.gameObject);
				}
			}
			if(JobIcon.transform.childCount > 0)
			{
				Transform deleteTrans = JobIcon.transform.GetChild (0);
				if(deleteTrans != null)
				{
					Destroy (deleteTrans.gameObject);
				}
			}
			UnitAssetPath unitIconPath = new UnitAssetPath(unitID, skinID);
			StartCoroutine (Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle (GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(unitIconPath), UnitIcon));
			StartCoroutine (Singleton<LobbyAssetBundleController>.Instance.GetSpriteAssetBundle ("/Image/icon/job_mini/jo" + Singleton<LobbyAssetBundleController>.Instance.ConvertID( CacheManager.UnitMasterData[unitID.ToString()].job_id) + "_mini_tex", JobIcon));
			for(int j = 0; j < Rare.Length; j++)
			{
				Rare[j].SetActive(false);
			}
			// All stars are reset just above, so a previous, higher rarity does not stay lit; e.g.
			// rarity 3 turns on Rare[0] through Rare[2]. Rarity must not exceed Rare.Length.
			for(int i = CacheManager.UnitMasterData[unitID.ToString()].rarity, j = 0; j < i; j++)
			{
				Rare[j].SetActive(true);
			}
			BtnInit(player, type);

		}
		void BtnInit(PhotonPlayer player, PartyType type)
		{
			this.UpdateAsObservable().TakeUntilDestroy(this).TakeUntilDisable(this).Subscribe(_ =>
				{
					if(!this.gameObject.activeSelf && null != nowPopup)
					{
						Destroy(nowPopup);
					}
					// Checked every frame, so the leader and kick buttons follow a change of
					// master client without a new Init.
					if (PhotonNetwork.isMasterClient)
					{
						AppointmentLeaderBtn.gameObject.SetActive (true);
						KickBtn.gameObject.SetActive (true);
					}
					else
					{
						AppointmentLeaderBtn.gameObject.SetActive (false);
						KickBtn.gameObject.SetActive (false);

					}
				}
			).AddTo(this.eventResources);
			//ユニット詳細ボタン
			DetailBtn.OnClickAsObservable().First().Repeat().TakeUntilDestroy(this).TakeUntilDisable(this).Subscribe(_ => 
				{
					PhotonSingleton<BattleLobbyManager>.Instance.MakeUnitDetail(player, type);
				}).AddTo(this.eventResources);

			//リーダー譲渡
			AppointmentLeaderBtn.OnClickAsObservable().First().Repeat().TakeUntilDestroy(this).TakeUntilDisable(this).Subscribe(_ => 
				{
				}).AddTo(this.eventResources);
			//フレンド申請ボタン
			SendFriendBtn.OnClickAsObservable().First().Repeat().TakeUntilDestroy(this).TakeUntilDisable(this).Subscribe().AddTo(this.eventResources);

			KickBtn.OnClickAsObservable().First().Repeat().TakeUntilDestroy(this).TakeUntilDisable(this).Subscribe(_ => 
				{
				}).AddTo(this.eventResources);
		}
	}
}
