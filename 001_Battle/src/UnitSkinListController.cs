/*
 * Shows every skin the user owns as a list of detail entries and closes the popup by button or
 * back button. Init flattens all of userSkinData's per-key lists into one list and sorts it
 * ascending. It then instantiates one entry under Content per id, so a repeated id gets repeated
 * entries.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UnitSkinListController : MonoBehaviour
{
	public GameObject UnitSkinListPopupBasePre;

	public GameObject Content;

	public Button CloseBtn;

	public PopupObjects PopObj;

	public void Init()
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, List<int>> datum in Singleton<GameDataManager>.Instance.userSkinData.Data)
		{
			foreach (int item in datum.Value)
			{
				list.Add(item);
			}
		}
		list.Sort();
		foreach (int skinId in list)
		{
			InstanceSkinBase(skinId);
		}
		// A close tap counts only with fewer than two touches and Escape not held. First handles
		// it once, since the popup is then destroyed.
		Observable.First(CloseBtn.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))).Subscribe(delegate(Unit _)
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(base.gameObject);
			});
		});
		// Unlike the close button, this back-button path does not call DeleteLastEvent before
		// destroying the popup.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			PopObj.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}, delegate
		{
		});
	}

	private void InstanceSkinBase(int id)
	{
		GameObject gameObject = Object.Instantiate(UnitSkinListPopupBasePre);
		gameObject.transform.SetParent(Content.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(gameObject, Vector3.one);
		UnitSkinBaseController component = gameObject.GetComponent<UnitSkinBaseController>();
		component.SkinID = id;
		// DetailInit runs after SkinID is set, so it sees the id of this entry.
		component.DetailInit(true);
	}
}
