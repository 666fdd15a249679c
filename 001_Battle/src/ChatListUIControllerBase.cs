using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

// Friend, group and guild chat lists: the rows under ListContent and the rebuild of the list
public class ChatListUIControllerBase : UIControllerBase
{
	[SerializeField]
	protected GameObject ListContent;
	[SerializeField]
	protected GameObject ListPre;

	public void UpdateUI()
	{
		StartCoroutine(UpdateUICoroutine());
	}

	/// <summary>
	/// Init runs one frame after Close rather than in the same call, so whatever Close leaves to
	/// the end of the frame is finished before the list is rebuilt.
	/// </summary>
	private IEnumerator UpdateUICoroutine()
	{
		Close();
		yield return 0;
		Init();
	}

	protected GameObject MakeListObj()
	{
		GameObject listObj = Instantiate(ListPre);
		// SetParent keeps the world transform, so local position and scale are reset afterwards.
		listObj.transform.SetParent(ListContent.transform);
		listObj.transform.localPosition = Vector3.zero;
		listObj.transform.localScale = Vector3.one;
		return listObj;
	}

	protected void MakeListBase(string id, string name, System.Action openChat)
	{
		// A duplicate id keeps the existing row, and that row's name and click handler are not
		// updated.
		if (ListObjDic.ContainsKey(id)) return;
		GameObject listObj = MakeListObj();
		foreach (Transform t in listObj.GetComponentsInChildren<Transform>())
		{
			if (t.name == "UserName")
			{
				t.GetComponent<Text>().text = name;
			}
			else if (t.name == "ChatButton")
			{
				// The subscription is kept so that ClearList can dispose of it before the row is
				// destroyed.
				DisposableList.Add(t.GetComponent<Button>().OnClickAsObservable().Subscribe(_ => openChat()));
			}
		}
		ListObjDic.Add(id, listObj);
	}

	protected void ClearList()
	{
		DisposableList.ForEach(x => x.Dispose());
		DisposableList.Clear();
		DestroyList();
	}

	protected void DestroyList()
	{
		foreach (GameObject obj in new List<GameObject>(ListObjDic.Values))
		{
			MonoBehaviourCustom.Destroy(obj);
		}
		ListObjDic.Clear();
	}
}
