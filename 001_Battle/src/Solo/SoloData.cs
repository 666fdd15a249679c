/*
 * Holds the shared state of the solo map screens as a singleton: the current mode, the selected
 * area, story, quest and zone ids, the difficulty and search filters, the map and camera limits,
 * and the UI references that other controllers read and write. Three dictionaries map zone ids to
 * hint ids and are persisted through Storage under separate keys. Each Save method flattens its
 * dictionary into a storage object of two parallel lists, and each Load method reads that object
 * back and rebuilds the dictionary after clearing it. SoloCameraManager uses DispWidth and the map
 * sizes to write the scroll limits kept here.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;


namespace Solo
{
	/// <summary>
	/// ソロ関連
	/// </summary>
	public class SoloData : Singleton<SoloData>
	{

		#region data_definition

		/// <summary>
		/// スポット遷移系
		/// </summary>
		public enum MODE
		{
			NONE = 0,
			TOP,                  // 全体図
			SELECT_STORY,         // ストーリー系選択
			SELECT_QUEST,         // クエスト選択
			DETAIL_QUEST,         // クエスト詳細
			PREPARATION_QUEST,    // クエスト準備
			SELECT_QUEST_LIST,    // クエスト選択
			PREPARATION_QUEST_ISLIST, // クエスト準備
			DETAIL_QUEST_LIST,        // クエスト詳細
			BATTLE_STEP,             // コマ送り画面
		}

		/// <summary>
		/// 難易度
		/// </summary>
		public enum DIFFICULTY
		{
			/// <summary>
			/// NONE is the default value of Difficulty and QuestDifficulty, and casting to int
			/// gives NONE 0, NORMAL 1 and HARD 2, as SoloEventAdvController does when it records
			/// QuestDifficulty.
			/// </summary>
			NONE = 0,
			NORMAL,                  // ノーマル
			HARD,                    // ハード
		}


		/// <summary>
		/// 報酬データ
		/// </summary>
		public enum TREASURE_DATA
		{
			/// <summary>
			/// CHARGE_POINT is 0, so it is the starting value of TreasuerData.
			/// </summary>
			CHARGE_POINT = 0,
			STAMINA_ITEM,            // スタミナ
			RUNE,                    // ルーン
			ARTIFACT,                // アーティファクト
			SOUL_CRYSTAL,            // ソウルクリスタル
		}

		/// <summary>
		/// 報酬データ
		/// </summary>
		public class GetTresureData
		{
			public int type_id = 0;
			public int id = 0;
			public int count = 0;
		}

		/// <summary>
		/// DUNGEON is pinned at 10, so casting an int from 6 to 9 gives an unnamed value.
		/// </summary>
		public enum STEP_TYPE
		{
			NONE = 0,
			AREA = 1,
			BATTLE,
			TRESURE,
			HIDE_TRESURE,
			STEP_DONT_PLACE,
			DUNGEON = 10,
		}
		
		public enum SARCH_STORY
		{
			ALL = 0,
			STORY,
			FREE,
		}

		public enum SARCH_DIFFICULT
		{
			ALL = 0,
			NORMAL,
			HARD,
		}

		public enum SARCH_CLEAR
		{
			ALL = 0,
			NOT_CLEAR,
			NOT_COMPLETE,
		}

		// The story type of StoryDataModel: 1 for the main story, 0 for the others.
		public enum CONTENTS
		{
			EVENT = 0,
			NORMAL = 1,
		}

		// A quest in the list: cleared, or its zone missions completed, rank above NOT_CLEAR.
		public enum CLEAR_TYPE
		{
			NOT_CLEAR = 0,
			CLEAR,
			NOT_COMPLETE,
		}

		// The type of a map point.
		public enum UNLOCK_STORY_TYPE
		{
			/// <summary>
			/// Members start at 1, so an int of 0 matches no member.
			/// </summary>
			FACILITY = 1,
			BATTLE = 2,
			TREASURE = 3,
		}

		public enum ZONE_MISSION_STATUS
		{
			COMPLETE = 1,
		}

		public enum QUEST_STAUTS
		{
			NONE = 0,
			CLEAR = 1,
		}

		// Route progress starts at point 1 when a route opens.
		public enum ROOT_NO
		{
			OPEN = 1,
		}

		#endregion

		/// <summary>
		/// 現在のエリア
		/// </summary>
		public Dictionary<int, GameObject> AreaDic;


		/// <summary>
		/// Scales 640 by the screen's width-to-height ratio and is recomputed on every read, so it
		/// follows resolution changes; at 1920x1080 it gives 640 * 1.778 ≈ 1137.8.
		/// </summary>
		public float DispWidth
		{
			get
			{
				return 640 * ((float)Screen.width / (float)Screen.height);
			}
		}

		public SoloButtonController ctrlButton;

		public SoloWorldController ctrlWorld;


		// Loading用
		public bool isStartLoad;
		public bool isUnitBgLoad;

		/// <summary>
		/// 現在のアニメーション
		/// </summary>
		public Animator CurrentAnim;

		public Animator DetailRootAnim;

		public Camera PlayerCamera;
		public Camera BgCamera;
		public Camera SoloUICamera;

		public float DefaultCameraSize;
		public float CurrentCameraSize;
		public float MaxCameraOutSize;
		public float MaxCameraInSize;
		/// <summary>
		/// SoloEventAdvController copies CurrentAreaId and CurrentStoryId into the event data
		/// before it changes scene.
		/// </summary>
		public int CurrentAreaId = 0;
		public int CurrentFacilityId = 0;
		public int CurrentStoryId = 0;
		public int CurrentQuestId = 0;
		public int CurrentZoneId = 0;

		public int CurrentLastMainQuestId = 0;

		public long CurrentLeaderUnitId = 0;
		/// <summary>
		/// 最後のエリアId
		/// </summary>
		public int LastAreaId;

		public int AreaMax = 0;

		public bool isList = false;
		public int CurrentQuestListPage = 0;
		public int MaxQuestListPage = 0;
		public int MaxListCount;

		public List<int> QuestLvList;

		public Dictionary<int, QuestListData> QuestListDic = new Dictionary<int, QuestListData>();

		public List<KeyValuePair<int, QuestListData>> SortQuestData = new List<KeyValuePair<int, QuestListData>>();

		/// <summary>
		/// 指示データ
		/// </summary>

		public Dictionary<int, int> QuestHintData = new Dictionary<int, int>();
		/// <summary>
		/// Like QuestHintData, each key is a zone id and each value a hint id, so each zone holds
		/// one hint; SaveBattleHintData and LoadBattleHintData persist it.
		/// </summary>
		public Dictionary<int, int> BattleHintData = new Dictionary<int, int>();
		public Dictionary<int, int> ExpHintData = new Dictionary<int, int>();

		public List<KeyValuePair<int, CollectEventData>> SoloEventData = new List<KeyValuePair<int, CollectEventData>>();

		public class MapTypeData
		{
			public int id;
			public int type;
			public int type_id;
		}

		public class FacilityMapData
		{
			public int rootId;
			public int rootNo;
		}


		public class QuestListData
		{
			public int id;
			public int facilityId;
			public int storyId;
			public int questType;
			public int clearType;
			public int lv;
			public string questName;
		}

		/// <summary>
		/// 指示用ステップデータ
		/// </summary>
		public class HintStorageData : IStorageBaseClass
		{
			/// <summary>
			/// The two lists are parallel, and index i pairs zoneIdList[i] with hintIdList[i].
			/// </summary>
			public List<int> zoneIdList = new List<int>();
			public List<int> hintIdList = new List<int>();

			/// <summary>
			/// Writes each list as an Int32 count followed by its values, zones first; the entries
			/// {5:1, 8:3} become the Int32s 2, 5, 8, 2, 1, 3.
			/// </summary>
			public void save(BinaryWriter writer)
			{
				writer.Write(zoneIdList.Count);
				for (int i = 0; i < zoneIdList.Count; i++)
				{
					writer.Write(zoneIdList[i]);
				}
				writer.Write(hintIdList.Count);
				for (int i = 0; i < hintIdList.Count; i++)
				{
					writer.Write(hintIdList[i]);
				}
			}

			/// <summary>
			/// Reads in the same order that save writes and appends to the lists, so it expects a
			/// fresh object; a stream that ends early makes BinaryReader throw
			/// EndOfStreamException.
			/// </summary>
			public void load(BinaryReader reader)
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					zoneIdList.Add(reader.ReadInt32());
				}
				count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					hintIdList.Add(reader.ReadInt32());
				}
			}
		}

		/// <summary>
		/// 指示用ステップデータ
		/// </summary>
		public class HintBattleStorageData : IStorageBaseClass
		{
			/// <summary>
			/// Uses the same byte layout as HintStorageData.
			/// </summary>
			public List<int> zoneIdList = new List<int>();
			public List<int> hintIdList = new List<int>();

			public void save(BinaryWriter writer)
			{
				writer.Write(zoneIdList.Count);
				for (int i = 0; i < zoneIdList.Count; i++)
				{
					writer.Write(zoneIdList[i]);
				}
				writer.Write(hintIdList.Count);
				for (int i = 0; i < hintIdList.Count; i++)
				{
					writer.Write(hintIdList[i]);
				}
			}

			public void load(BinaryReader reader)
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					zoneIdList.Add(reader.ReadInt32());
				}
				count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					hintIdList.Add(reader.ReadInt32());
				}
			}
		}

		/// <summary>
		/// 指示用ステップデータ
		/// </summary>
		public class HintExpStorageData : IStorageBaseClass
		{
			/// <summary>
			/// Uses the same byte layout as HintStorageData.
			/// </summary>
			public List<int> zoneIdList = new List<int>();
			public List<int> hintIdList = new List<int>();

			public void save(BinaryWriter writer)
			{
				writer.Write(zoneIdList.Count);
				for (int i = 0; i < zoneIdList.Count; i++)
				{
					writer.Write(zoneIdList[i]);
				}
				writer.Write(hintIdList.Count);
				for (int i = 0; i < hintIdList.Count; i++)
				{
					writer.Write(hintIdList[i]);
				}
			}

			public void load(BinaryReader reader)
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					zoneIdList.Add(reader.ReadInt32());
				}
				count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					hintIdList.Add(reader.ReadInt32());
				}
			}
		}

		/// <summary>
		/// Reads QuestHintData through Singleton&lt;SoloData&gt;.Instance, in the dictionary's
		/// enumeration order, and saves it under the key that LoadHintData reads.
		/// </summary>
		public void SaveHintData()
		{
			HintStorageData data = new HintStorageData();

			data.zoneIdList.Clear();
			data.hintIdList.Clear();
			foreach (var id in Singleton<SoloData>.Instance.QuestHintData)
			{
				data.zoneIdList.Add(id.Key);
				data.hintIdList.Add(id.Value);
			}

			Storage.Save(data, "QuestHintStorageData");
		}

		/// <summary>
		/// Rebuilds QuestHintData by pairing the lists index by index. Dictionary.Add throws on a
		/// repeated zone id, and a hint list shorter than the zone list throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void LoadHintData()
		{
			HintStorageData data = new HintStorageData();
			Storage.Load(data, "QuestHintStorageData");

			Singleton<SoloData>.Instance.QuestHintData.Clear();
			for (int i = 0; i < data.zoneIdList.Count; i++)
			{
				Singleton<SoloData>.Instance.QuestHintData.Add(data.zoneIdList[i], data.hintIdList[i]);
			}
		}

		/// <summary>
		/// Uses the same steps as SaveHintData, but for BattleHintData and its own key.
		/// </summary>
		public void SaveBattleHintData()
		{
			HintBattleStorageData data = new HintBattleStorageData();

			data.zoneIdList.Clear();
			data.hintIdList.Clear();
			foreach (var id in Singleton<SoloData>.Instance.BattleHintData)
			{
				data.zoneIdList.Add(id.Key);
				data.hintIdList.Add(id.Value);
			}

			Storage.Save(data, "BattleHintStorageData");
		}

		/// <summary>
		/// Uses the same steps as LoadHintData, with the same throwing cases, but for
		/// BattleHintData.
		/// </summary>
		public void LoadBattleHintData()
		{
			HintBattleStorageData data = new HintBattleStorageData();
			Storage.Load(data, "BattleHintStorageData");

			Singleton<SoloData>.Instance.BattleHintData.Clear();
			for (int i = 0; i < data.zoneIdList.Count; i++)
			{
				Singleton<SoloData>.Instance.BattleHintData.Add(data.zoneIdList[i], data.hintIdList[i]);
			}
		}

		public void SaveExpHintData()
		{
			HintExpStorageData data = new HintExpStorageData();

			data.zoneIdList.Clear();
			data.hintIdList.Clear();
			foreach (var id in Singleton<SoloData>.Instance.ExpHintData)
			{
				data.zoneIdList.Add(id.Key);
				data.hintIdList.Add(id.Value);
			}

			Storage.Save(data, "ExpHintStorageData");
		}

		/// <summary>
		/// Unlike the other two loads, it clears and fills this instance's ExpHintData directly
		/// instead of going through Singleton&lt;SoloData&gt;.Instance.
		/// </summary>
		public void LoadExpHintData()
		{
			HintExpStorageData data = new HintExpStorageData();
			Storage.Load(data, "ExpHintStorageData");

			ExpHintData.Clear();
			for (int i = 0; i < data.zoneIdList.Count; i++)
			{
				ExpHintData.Add(data.zoneIdList[i], data.hintIdList[i]);
			}
		}

		public MODE mode;

		#region button制御

		public DIFFICULTY Difficulty = DIFFICULTY.NONE;

		/// <summary>
		/// SoloEventAdvController stores this value as an int in the event data before it opens the
		/// adventure scene.
		/// </summary>
		public DIFFICULTY QuestDifficulty = DIFFICULTY.NONE;

		#endregion

		public SARCH_STORY SarchStory = SARCH_STORY.ALL;

		public SARCH_CLEAR SarchClear = SARCH_CLEAR.ALL;

		public int SarchLv = 0;

		public string SarchText;

		public TREASURE_DATA TreasuerData = TREASURE_DATA.CHARGE_POINT;

		public GetTresureData TresureData = new GetTresureData();

		public Animator TresureAnimator;

		public STEP_TYPE StepType = STEP_TYPE.NONE;

		public bool isSlip = false;

		public bool isDrag = false;

		public bool isBound = false;

		public bool isChangeDifficulty = false;

		public bool isChangeWorld = false;

		public DIFFICULTY SarchDifficulty = DIFFICULTY.NONE;


		public int CostStamina = 0;


		public bool isZoom = false;


		public System.Action CurrentAction = null;

		public System.Action CurrentPopupAction = null;


		#region ワールド周りの変数

		/// <summary>
		/// SoloCameraManager rewrites widthLimit, heightLimit and the two max limits every
		/// LateUpdate, based on the map sizes and the background camera's orthographic size.
		/// </summary>
		public float widthLimit;

		public float heightLimit;

		public float widthMaxLimit;

		public float heightMaxLimit;

		/// <summary>
		/// These are the inputs to widthLimit and heightLimit.
		/// </summary>
		public int MapWidth;
		public int MapHeight;

		/// <summary>
		/// These are the inputs to widthMaxLimit and heightMaxLimit, which are the limits that
		/// actually clamp the world position.
		/// </summary>
		public int MapOutWidth;
		public int MapOutHeight;
		#endregion


		public float ZoomMaxLimit;
		public float ZoomMinLimit;


		public Sprite UnitBgSprite;

		public UnitMainV2Controller CtrlUnitChange;

		public bool isSoloEvent;
		public bool isSoloEventProduct;
		public int MaxBannerCount = 0;
		public SoloBannerController CtrlBanner;

		public bool isSoloExp;
		public bool isSoloExpProduct;

		public bool isHard;
		public bool isHardProduct;

		public bool isAreaProduction;

		public List<Animator> BannerAnimator = new List<Animator>();
	}

}
