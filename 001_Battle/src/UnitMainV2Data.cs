/// <summary>
/// Holds shared state as public fields on one singleton, with no logic of its own, so any code
/// reaching Singleton&lt;UnitMainV2Data&gt;.Instance reads and writes it directly. The collection
/// fields start empty rather than null, so callers can add to them without a null check. Reference
/// fields such as BgSprite, UnitData and the actions start null until something assigns them.
/// </summary>
public class UnitMainV2Data : Singleton<UnitMainV2Data>
{
	public long CurrentPartyId;

	/// <summary>
	/// Paired with CurrentPartyId, but nothing here copies one into the other, so callers must keep
	/// the pair in step.
	/// </summary>
	public long PrevPartyId;

	public int CurrentPartyNum;

	public int PrevPartyNum;

	public UnityEngine.Sprite BgSprite;

	public System.Action QuestAction;

	public System.Action OpenSoloAction;

	public System.Action CloseSoloAction;

	public System.Action SoloMultiAction;

	public bool isSoloMulti;

	public GameDataManager.EventType EventType;

	public float FocusPosX;

	public float FocusPosY;

	public float CameraSize;

	public int FocusUnitIndex;

	public int LastFocusUnitIndex;

	public bool isUnitInit;

	public float UnitMoveSpeed;

	public UserUnitData UnitData;

	public QuestComprehensionClass QuestComprehensionData;

	public System.Collections.Generic.List<PartyData> CloneData = new System.Collections.Generic.List<PartyData>();

	public System.Collections.Generic.List<PartyData> CopyData = new System.Collections.Generic.List<PartyData>();

	/// <summary>
	/// Keyed by int: calling Add with a key already present throws, while setting through the
	/// indexer replaces the entry.
	/// </summary>
	public System.Collections.Generic.Dictionary<int, UnityEngine.GameObject> PartyUnitDic = new System.Collections.Generic.Dictionary<int, UnityEngine.GameObject>();

	public System.Collections.Generic.List<UnityEngine.Vector3> UnitMovePositionList = new System.Collections.Generic.List<UnityEngine.Vector3>();

	public System.Collections.Generic.List<UnityEngine.Vector3> UnitTanzakuPositionList = new System.Collections.Generic.List<UnityEngine.Vector3>();

	public System.Collections.Generic.Dictionary<int, UnityEngine.GameObject> PartyUnitDicClone = new System.Collections.Generic.Dictionary<int, UnityEngine.GameObject>();

	public System.Collections.Generic.List<QuestGimmickClass> QuestGimmickList = new System.Collections.Generic.List<QuestGimmickClass>();

	public System.Collections.Generic.Dictionary<int, GimmickIconController> GimmickIconList = new System.Collections.Generic.Dictionary<int, GimmickIconController>();

	public System.Collections.Generic.List<int> GimmickBreakList = new System.Collections.Generic.List<int>();
}
