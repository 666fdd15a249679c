/*
 * Opens rune detail popups and lists the player's owned runes in a virtual scroll. Each
 * OpenRunePopup variant instantiates an IconPopup prefab and fills it with the rune's master name,
 * tips and icon path. The back button and the close button both run the same closing sequence.
 * RuneListController filters owned runes into pages of 50 and feeds them to RuneIconController
 * items, which call back into OpenRunePopup when tapped.
 */
using UnityEngine;
using System.Collections.Generic;

public static class RuneExtension
{
	/// <summary>
	/// Builds the popup from a player's rune record, puts it under the UI manager's canvas and
	/// resets its size, scale and position.
	/// </summary>
	public static void OpenRunePopup(this GameObject popup, UserJobRuneData userRune)
	{
		var obj = UnityEngine.GameObject.Instantiate(popup);

		var p = obj.GetComponent<IconPopup>();
		// Back-button close turns the back button and the event system off and waits for the close
		// animation's "PopupFlag" to become false. It then turns both on again and destroys the
		// popup, so both stay off until the popup is gone.
		Singleton<BackButtonManager>.Instance.SetEvent(p, ()=>{ 
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				UnityEngine.GameObject.Destroy(obj);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});

		// Same closing sequence as the back button, handed to the popup model for its close
		// button.
		UnityEngine.Events.UnityAction closeAction = ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				UnityEngine.GameObject.Destroy(obj);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		};

		var PopupModel = new IconPopupModel();
		int id = userRune.rune_id;
		string url = string.Format("/Image/icon/Rune/ru{0:D4}_tex.ab", id);
		PopupModel.Set(CacheManager.RuneMasterData[userRune.rune_id.ToString()].name,
					   CacheManager.RuneMasterData[userRune.rune_id.ToString()].tips, 
					   url,
					   "閉じる",
					   string.Empty, 
					   closeAction, 
					   new UnityEngine.Events.UnityAction(()=>{})
		);
		p.Set(PopupModel);

		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		obj.transform.SetAsLastSibling();
		RectTransform rect = obj.transform as RectTransform;
		
		rect.sizeDelta = Vector2.zero;
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Works like the version that takes a player's rune record, but takes a master-data model and
	/// is not an extension method; name and tips are still read from CacheManager by its id.
	/// </summary>
	public static void OpenRunePopup(GameObject popup, RuneDataModel data)
	{
		var obj = UnityEngine.GameObject.Instantiate(popup);

		var p = obj.GetComponent<IconPopup>();
		Singleton<BackButtonManager>.Instance.SetEvent(p, ()=>{ 
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				UnityEngine.GameObject.Destroy(obj);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});

		UnityEngine.Events.UnityAction closeAction = ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				UnityEngine.GameObject.Destroy(obj);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		};

		var PopupModel = new IconPopupModel();
		int id = data.id;
		string url = string.Format("/Image/icon/Rune/ru{0:D4}_tex.ab", id);
		PopupModel.Set(CacheManager.RuneMasterData[id.ToString()].name,
			CacheManager.RuneMasterData[id.ToString()].tips, 
			url,
			"閉じる",
			string.Empty, 
			closeAction, 
			new UnityEngine.Events.UnityAction(()=>{})
		);
		p.Set(PopupModel);

		obj.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		obj.transform.SetAsLastSibling();
		RectTransform rect = obj.transform as RectTransform;

		rect.sizeDelta = Vector2.zero;
		rect.localScale = Vector3.one;
		rect.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Parents the popup under the given transform and lays it out through InitRectTransform
	/// instead of resetting the rect by hand, then returns the popup to the caller.
	/// </summary>
	public static GameObject OpenRunePopup(this GameObject popupPrefab, Transform parent, int rune_id)
	{
		var popup = UnityEngine.GameObject.Instantiate(popupPrefab);
		popup.transform.SetParent(parent);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		var p = popup.GetComponent<IconPopup>();
		Singleton<BackButtonManager>.Instance.SetEvent(p, ()=>{ 
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				UnityEngine.GameObject.Destroy(popup);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});

		UnityEngine.Events.UnityAction closeAction = ()=>{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
			p.closeAnim.WaitBooleanEndEvent("PopupFlag", false, ()=>{
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
				UnityEngine.GameObject.Destroy(popup);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		};

		var PopupModel = new IconPopupModel();
		int id = rune_id;
		string url = string.Format("/Image/icon/Rune/ru{0:D4}_tex.ab", id);
		PopupModel.Set(CacheManager.RuneMasterData[id.ToString()].name,
			CacheManager.RuneMasterData[id.ToString()].tips, 
			url,
			"閉じる",
			string.Empty, 
			closeAction, 
			new UnityEngine.Events.UnityAction(()=>{})
		);
		p.Set(PopupModel);

		return popup;
	}

	/// <summary>
	/// Pairs a player's rune record, which may be null, with a required rune id and amount;
	/// RuneUsePopupController.SetAccessoryUpgrade reads it.
	/// </summary>
	public class NeedJobRuneModel
	{
		public UserJobRuneData userJobRune;
		public int needRuneId;
		public int needRuneValue;
		public NeedJobRuneModel(UserJobRuneData userJobRune, int needRuneId, int needRuneValue)
		{
			this.userJobRune = userJobRune;
			this.needRuneId = needRuneId;
			this.needRuneValue = needRuneValue;
		}
	}
}

public class RuneListController : ScrollVirtualObjLineUpBase
{
	/// <summary>
	/// Runes whose master category_id is below this value are left out of the list.
	/// </summary>
	private	const	int	eventcategory	= 11;
	public GameObject	EmptyLabel;
	
	/// <summary>
	/// Fixed icons in the scene; each gets this list as CtrlList and reloads its image when the
	/// data updates.
	/// </summary>
	public RuneIconController[]	CtrlRune;
	/// <summary>
	/// Focus image of the icon tapped last, shared by all icons so that each tap can hide the
	/// previous one.
	/// </summary>
	public GameObject		CurrentFocus;

	/// <summary>
	/// Filtered runes split into pages of at most 50; categoryIndex picks the page shown.
	/// </summary>
	private List<List<UserJobRuneData>> categoryJobRune;
	private int categoryIndex;

	void Awake()
	{
		Singleton<GameSceneManager>.Instance.ChangeHeaderName(HEADER_NAME.Rune_List);
		updateData();
		categoryIndex = 0;
		// Stopping by name ends any copy started under the same name, so only one runs after the
		// restart.
		StopCoroutine("InstanceImageAccesory");
		StartCoroutine("InstanceImageAccesory");
	}
	
	private void updateData(){
		categoryJobRune = new List<List<UserJobRuneData>>();
		List<UserJobRuneData> tempObj = new List<UserJobRuneData>();
		
		for(int i = 0; i < CtrlRune.Length; i ++) {
			CtrlRune[i].CtrlList = this;
			CtrlRune[i].InitLoadImage();
		}
		
		foreach (UserJobRuneData rune in Singleton<GameDataManager>.Instance.runeData.Data.Values){
			if(rune.num <= 0) continue;
			if(CacheManager.RuneMasterData[rune.rune_id.ToString()].category_id < eventcategory) continue;
			
			tempObj.Add(rune);
		}
		
		// The empty label is only switched on here, never off.
		if(EmptyLabel != null && tempObj.Count == 0)  EmptyLabel.gameObject.SetActive(true);
		if (tempObj.Count > 0) {
			// For 120 runes, the pages at i = 0 and 50 take 50 each, and at i = 100 the check 150
			// > 119 cuts range to 120 - 100 = 20.
			for(int i=0; i < tempObj.Count; i += 50){
				int range = 50;
				if(i + range > tempObj.Count -1){
					range = tempObj.Count - i;
				}
				categoryJobRune.Add(tempObj.GetRange(i, range));
			}
		}
	}
	
	protected override void SetData(int num, GameObject obj)
	{
		var ctrlRune = obj.GetComponent<RuneIconController>();
		ctrlRune.CtrlList = this;
		// num indexes into the current page, not into the whole filtered list.
		ctrlRune.RuneId = categoryJobRune[categoryIndex][num].rune_id;
		
		ctrlRune.InitLoadImage();
	}

	protected override int GetDataCount()
	{
		// Returns zero when there are no pages, so an empty list never indexes categoryJobRune.
		if (categoryJobRune.Count == 0) {
			return 0;	
		}
		else {
			return categoryJobRune[categoryIndex].Count;
		}
	}
}
