/*
 * Drives the group search screen. It shows recommended groups at start and replaces them with
 * results from the tag popup, the detail popup or a name search; the back button returns to the
 * recommendations. Results arrive as an object array whose first element is a list of
 * dictionaries, each turned into a GroupDetailInfoData and stored by group id. Both lists share
 * objList for their spawned rows, so each rebuild destroys every current row, waits one frame and
 * then spawns new ones. Label and empty-state objects are switched to match whichever list is
 * shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

public class GroupSerchUIController : MonoBehaviourCustom
{
	[SerializeField]
	private Button tagSerchButtn;
	[SerializeField]
	private Button detailSerchButtn;
	[SerializeField]
	private Button serchButtn;
	[SerializeField]
	private Button backRecommendButtn;
	[SerializeField]
	private InputField_Fix inputField;
	[SerializeField]
	private GameObject listParent;
	[SerializeField]
	private GameObject groupObjPre;
	[SerializeField]
	private GameObject tagSerchPopupPre;
	[SerializeField]
	private GameObject detailSerchPopupPre;
	[SerializeField]
	private GameObject recommendLabelObj;
	[SerializeField]
	private GameObject serchLabelObj;
	[SerializeField]
	private GameObject recommendEmptyObj;
	[SerializeField]
	private GameObject serchEmptyObj;

	//リスト格納用状態表示ディクショナリ
	Dictionary<string, GroupDetailInfoData> recommendDic = new Dictionary<string, GroupDetailInfoData>();
	/// <summary>
	/// Both dictionaries are keyed by group id and cleared at the start of each rebuild.
	/// </summary>
	Dictionary<string, GroupDetailInfoData> serchGroupDic = new Dictionary<string, GroupDetailInfoData>();
	//破棄用格納リスト
	List<GameObject> objList = new List<GameObject>();
	/// <summary>
	/// Holds CtrlButton's subscriptions so a later call can dispose them before subscribing again.
	/// </summary>
	List<System.IDisposable> disList = new List<System.IDisposable>();

	#region ラベル表記変更
	/// <summary>
	/// 表示されているラベルによって色替え
	/// </summary>
	void SetLabelObj(bool isRecommend)
	{
		recommendLabelObj.SetActive(isRecommend);
		serchLabelObj.SetActive(!isRecommend);
	}
	#endregion

	#region リスト表示
	/// <summary>
	/// 起動時の表示
	/// </summary>
	public void Init()
	{
		// The back button stays hidden until a search result has been shown.
		backRecommendButtn.gameObject.SetActive(false);
		SetLabelObj(true);
		Singleton<GameChatManager>.Instance.ctrlGroup.GetRecommend((args) =>
		{
			StartCoroutine(MakeRecommendList(args));
		});
		CtrlButton();
	}

	GroupDetailInfoData MakeGroupDetailData(Dictionary<string, object> dic)
	{
		GroupDetailInfoData newData = new GroupDetailInfoData();
		newData.Set(dic);
		return newData;
	}

	/// <summary>
	/// args[0] must be a List&lt;object&gt; whose items are Dictionary&lt;string, object&gt;
	/// entries.
	/// </summary>
	IEnumerator MakeRecommendList(object[] args)
	{
		recommendDic.Clear();

		//1フレーム待ってから再作成
		List<object> list = args[0] as List<object>;
		foreach (object obj in list)
		{
			GroupDetailInfoData data = MakeGroupDetailData(obj as Dictionary<string, object>);
			// Dictionary.Add throws if two entries in one response share an id.
			recommendDic.Add(data.id, data);
		}

		//保持しているオブジェクトを破棄
		for (int i = 0; i < objList.Count; i++)
			Destroy(objList[i]);
		// objList holds rows from both recommendation and search lists, so this clears whatever
		// list was shown before.
		objList.Clear();

		// Destroy takes effect at the end of the frame, so waiting one frame keeps old and new
		// rows from sitting under listParent together.
		yield return 0;

		//グループオブジェクトを作成
		foreach (GroupDetailInfoData gData in recommendDic.Values)
		{
			MakeGroupObject(gData);
		}
		serchEmptyObj.SetActive(false);
		recommendEmptyObj.SetActive(false);
		// Both empty markers are reset first, so only the recommendation marker can show here.
		if (recommendDic.Count == 0)
			recommendEmptyObj.SetActive(true);
	}

	/// <summary>
	/// 検索結果をリスト化する
	/// </summary>
	void MakeSerchGroupList(object[] args)
	{
		// Lets callbacks start the rebuild coroutine without handling it themselves.
		StartCoroutine(MakeSerchGroupListCoroutine(args));
	}

	IEnumerator MakeSerchGroupListCoroutine(object[] args)
	{
		serchGroupDic.Clear();

		//1フレーム待ってから再作成
		List<object> list = args[0] as List<object>;
		foreach (object obj in list)
		{
			GroupDetailInfoData data = MakeGroupDetailData(obj as Dictionary<string, object>);
			serchGroupDic.Add(data.id, data);
		}

		//保持しているオブジェクトを破棄
		for (int i = 0; i < objList.Count; i++)
			Destroy(objList[i]);
		objList.Clear();

		yield return 0;
		
		//グループオブジェクトを作成
		foreach (GroupDetailInfoData gData in serchGroupDic.Values)
		{
			MakeGroupObject(gData);
		}
		// The back button is shown after every search rebuild, even when the search found nothing.
		backRecommendButtn.gameObject.SetActive(true);
		serchEmptyObj.SetActive(false);
		recommendEmptyObj.SetActive(false);
		if (serchGroupDic.Count == 0)
			serchEmptyObj.SetActive(true);
	}

	void MakeGroupObject(GroupDetailInfoData data)
	{
		GameObject obj = Instantiate(groupObjPre) as GameObject;
		obj.transform.SetParent(listParent.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		GroupSerchBase gsb = obj.GetComponent<GroupSerchBase>();
		gsb.Init(data);
		// Tracked so the next rebuild can destroy this row.
		objList.Add(obj);
	}
	#endregion

	#region 各種ポップアップ表示
	/// <summary>
	/// タグ検索ポップアップを表示
	/// </summary>
	void MakeTagSerchPopup()
	{
		GameObject obj = Instantiate(tagSerchPopupPre) as GameObject;
		// Search popups are parented to the main canvas, not to this screen; their callback passes
		// results to the search rebuild and switches the label.
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		TagSerchPopup tsp = obj.GetComponent<TagSerchPopup>();
		tsp.Init((args) =>
		{
			MakeSerchGroupList(args);
			SetLabelObj(false);
		});
	}

	/// <summary>
	/// 詳細検索ポップアップを表示
	/// </summary>
	void MakeDetailSerchPopup()
	{
		GameObject obj = Instantiate(detailSerchPopupPre) as GameObject;
		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
		DetailSerchPopup dsp = obj.GetComponent<DetailSerchPopup>();
		dsp.Init((args) =>
		{
			MakeSerchGroupList(args);
			SetLabelObj(false);
		});
	} 
	#endregion

	#region ボタンイベント
	/// <summary>
	/// 各種ボタンのイベント登録
	/// </summary>
	void CtrlButton()
	{
		// Disposing first keeps repeated CtrlButton calls from stacking duplicate handlers.
		for (int i = 0; i < disList.Count; i++)
			disList[i].Dispose();
		disList.Clear();

		///タグ検索ボタンイベント
		System.IDisposable dis1 = tagSerchButtn.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				MakeTagSerchPopup();
			}
			)
			.AddTo(this);

		///詳細検索ボタンイベント
		System.IDisposable dis2 = detailSerchButtn.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				MakeDetailSerchPopup();
			}
			)
			.AddTo(this);

		///InputField入力後の決定ボタンイベント
		System.IDisposable dis3 = serchButtn.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				// Empty input shows a prompt, while whitespace-only input returns on the next
				// check without any message.
				if (string.IsNullOrEmpty(inputField.text))
				{
					Singleton<GameUIManager>.Instance.ctrlPopup.MakeOneButtonPopup("確認", "グループ名を入力してください", null);
					return;
				}
				if (inputField.text.Trim().Length < 1)
					return;
				Singleton<GameChatManager>.Instance.ctrlGroup.GetNameSerchGroup(inputField.text, (args) =>
				{
					MakeSerchGroupList(args);
					SetLabelObj(false);
					// The back button is also activated here, before the rebuild coroutine has
					// finished.
					backRecommendButtn.gameObject.SetActive(true);
				});
			}
			)
			.AddTo(this);

		///InputFieldEnter押したときの決定イベント
		System.IDisposable dis4 = inputField.onEndEdit.AsObservable()
			.Subscribe(_ =>
			{
				// Enter-key searches skip the IsButtonPushOk filter and give no prompt on empty
				// input.
				if (string.IsNullOrEmpty(inputField.text))
					return;
				if(inputField.text.Trim().Length < 1)
					return;
				Singleton<GameChatManager>.Instance.ctrlGroup.GetNameSerchGroup(inputField.text, (args) =>
				{
					MakeSerchGroupList(args);
					SetLabelObj(false);
					backRecommendButtn.gameObject.SetActive(true);
				});
			}
			)
			.AddTo(this);

		///戻るボタンイベント
		System.IDisposable dis5 = backRecommendButtn.OnClickAsObservable()
			.Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.Subscribe(_ =>
			{
				// Going back hides the button, requests fresh recommendations and clears the
				// search text. The label switches only once the result arrives.
				backRecommendButtn.gameObject.SetActive(false);
				Singleton<GameChatManager>.Instance.ctrlGroup.GetRecommend((args) =>
				{
					StartCoroutine(MakeRecommendList(args));
					SetLabelObj(true);
				});
				inputField.text = string.Empty;
			}
			)
			.AddTo(this);

		// AddTo(this) also disposes these when the component is destroyed.
		disList.Add(dis1);
		disList.Add(dis2);
		disList.Add(dis3);
		disList.Add(dis4);
		disList.Add(dis5);
	}
	#endregion
}
