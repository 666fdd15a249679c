/*
 * Fills one guild raid quest row in a search list from cached master data and the user's raid
 * progress, then makes its button an on/off toggle. Init places a gimmick icon per gimmick entry,
 * shows wave count, stamina and level requirements, loads one or two boss icons, and lights
 * mission and clear/complete icons. MyAttribute holds the toggle state, and OffImageObj is shown
 * whenever it is false.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class SearchRoomGuildRaidListObjectController : MonoBehaviour
{
	public Text QuestNameText;

	public Text WaveText;

	public Text StaminaText;

	public Text LightLvText;

	public Text RequiredLvText;

	public GameObject ClearIcon;

	public GameObject CompleteIcon;

	public GameObject GimmickIconPre;

	public RawImage[] BossIconImage = new RawImage[2];

	public Text RequiredMRText;

	public GameObject[] MissionIcon = new GameObject[3];

	private LobbyString lobbyStr = new LobbyString();

	public GameObject[] GimmickObj = new GameObject[4];

	public GameDataManager.EventType MyEventType = GameDataManager.EventType.None;

	public int MyEventID;

	public bool MyAttribute = true;

	public GameObject OffImageObj;

	public Button MyBtn;

	public void Init(DimensionQuestDataModel data, bool isOff)
	{
		// Each gimmick entry takes the next GimmickObj slot in iteration order, starting at slot
		// 0.
		if (CacheManager.DimensionGimmickMasterData.ContainsKey(data.id.ToString()))
		{
			int slot = 0;
			foreach (KeyValuePair<string, DimensionGimmickDataModel> item in CacheManager.DimensionGimmickMasterData[data.id.ToString()])
			{
				GameObject iconObj = Object.Instantiate(GimmickIconPre);
				iconObj.transform.SetParent(GimmickObj[slot].transform);
				Singleton<GameUIManager>.Instance.InitRectTransform(iconObj, Vector3.one);
				GimmickIconController gimmickIcon = iconObj.GetComponent<GimmickIconController>();
				gimmickIcon.ActiveGimmickIcon();
				gimmickIcon.GimmickLv = item.Value.gimmick_lv;
				gimmickIcon.GimmickId = item.Value.gimmick_id;
				gimmickIcon.Init();
				slot++;
			}
		}
		QuestNameText.text = data.name;
		// The wave count shown is the number of wave entries cached under this quest's id.
		WaveText.text = CacheManager.DimensionWaveMasterData[data.id.ToString()].Count.ToString();
		StaminaText.text = data.stamina.ToString();
		RequiredLvText.text = data.required_lv.ToString();
		RequiredMRText.text = data.required_mr.ToString();
		// A required light level below 1, such as 0, is shown as "-" instead of a number.
		if (data.required_light < 1)
		{
			LightLvText.text = "-";
		}
		else
		{
			LightLvText.text = data.required_light.ToString();
		}
		UIAssetLoadController boss1Loader = BossIconImage[0].GetComponent<UIAssetLoadController>();
		MonsterDataModel boss1 = CacheManager.MonsterMasterData[data.boss01_id.ToString()];
		// The icon path uses the converted id of the boss's base monster, not the boss's own
		// monster id.
		boss1Loader.Load("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[boss1.base_id.ToString()].id) + "_tex", false, true);
		// A boss02_id of 0 means no second boss, so the second icon is left as it was.
		if (data.boss02_id != 0)
		{
			BossIconImage[1].gameObject.SetActive(true);
			UIAssetLoadController boss2Loader = BossIconImage[1].GetComponent<UIAssetLoadController>();
			MonsterDataModel boss2 = CacheManager.MonsterMasterData[data.boss02_id.ToString()];
			boss2Loader.Load("/Image/icon/Monster/mm" + Singleton<LobbyAssetBundleController>.Instance.ConvertID(CacheManager.MonsterBaseMasterData[boss2.base_id.ToString()].id) + "_tex", false, true);
		}
		// Each flag equal to 1 lights the MissionIcon at the same index; other values leave that
		// icon untouched.
		List<int> missionFlags = Singleton<GameDataManager>.Instance.userGuildRaidMissionData.GetData(data.id);
		if (missionFlags != null)
		{
			for (int i = 0; i < missionFlags.Count; i++)
			{
				if (missionFlags[i] == 1)
				{
					MissionIcon[i].SetActive(true);
				}
			}
		}
		GameObject statusIcon = CheckGuildRaidQuestStatus(data.dimension_id, data.id);
		if (statusIcon != null)
		{
			statusIcon.SetActive(true);
		}
		// isOff starts the row in the off state before any tap.
		if (isOff)
		{
			MyAttribute = false;
			OffImageObj.SetActive(true);
		}
		// Each tap plays the switch sound and flips MyAttribute and the off image together; AddTo
		// disposes the subscription when this component's object is destroyed.
		MyBtn.OnClickAsObservable().Subscribe(delegate
		{
			Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
			if (MyAttribute)
			{
				MyAttribute = false;
				OffImageObj.SetActive(true);
			}
			else
			{
				MyAttribute = true;
				OffImageObj.SetActive(false);
			}
		}).AddTo(this);
	}

	/// <summary>
	/// Looks up QuarterData by the first argument, then the second. Status 1 gives ClearIcon and 2
	/// gives CompleteIcon. Status 0, any other status, or a missing key gives null, so no icon is
	/// shown.
	/// </summary>
	private GameObject CheckGuildRaidQuestStatus(int id, int difficulty)
	{
		if (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData.ContainsKey(id) && Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id].ContainsKey(difficulty))
		{
			switch (Singleton<GameDataManager>.Instance.userGuildRaidQuestData.QuarterData[id][difficulty].status)
			{
			case 0:
				return null;
			case 1:
				return ClearIcon;
			case 2:
				return CompleteIcon;
			}
		}
		return null;
	}
}
