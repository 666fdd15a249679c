using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FriendOfferUIController : UIControllerBase
{
	[SerializeField]
	private InputField_Fix serchInput;
	[SerializeField]
	private Button serchButton;
	[SerializeField]
	private GameObject ListContent;
	[SerializeField]
	private GameObject ListPre;

	public override void Init()
	{
		base.Init();
		Singleton<GameChatManager>.Instance.ctrlFriend.makeSerchUSerList = MakeSerchUserList;
		DisposableList.Add(serchButton.OnClickAsObservable().Where(_ => serchInput.text.Trim().Length > 0)
			.Subscribe(_ => Singleton<GameChatManager>.Instance.ctrlFriend.SerchUser(serchInput.text.Trim())));
		MakeSerchUserList();
	}

	public override void Close()
	{
		Singleton<GameChatManager>.Instance.ctrlFriend.makeSerchUSerList = null;
		DisposableList.ForEach(x => x.Dispose());
		DisposableList.Clear();
		DestroyList();
	}

	private void DestroyList()
	{
		foreach (GameObject obj in new List<GameObject>(ListObjDic.Values))
		{
			MonoBehaviourCustom.Destroy(obj);
		}
		ListObjDic.Clear();
	}

	private void MakeSerchUserList()
	{
		DestroyList();
		foreach (FriendData data in Singleton<ChatDataBase>.Instance.SerchUserDic.Values)
		{
			if (ListObjDic.ContainsKey(data.id.ToString())) continue;
			GameObject listObj = Instantiate(ListPre);
			listObj.transform.SetParent(ListContent.transform);
			listObj.transform.localPosition = Vector3.zero;
			listObj.transform.localScale = Vector3.one;
			listObj.GetComponent<SerchUserBase>().Init(data);
			ListObjDic.Add(data.id.ToString(), listObj);
		}
	}
}
