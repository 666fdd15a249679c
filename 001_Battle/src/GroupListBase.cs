using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GroupListBase : MonoBehaviour
{
	[SerializeField]
	Text nameText;
	[SerializeField]
	Text onlineNumText;
	[SerializeField]
	GameObject selectedObj;
	[SerializeField]
	Button button;

	private IDisposable buttonDisposable;

	public void InitBattleMenberInvite(bool isSelected, GroupData data, Action<GroupData, GameObject> buttonAction)
	{
		nameText.text = data.groupName;
		if (onlineNumText != null) onlineNumText.text = data.onlineMenberNum.ToString();
		if (selectedObj != null) selectedObj.SetActive(isSelected);
		// Disposes the old subscription so a reused row runs only its newest action.
		if (buttonDisposable != null) buttonDisposable.Dispose();
		buttonDisposable = button.OnClickAsObservable().Subscribe(_ => buttonAction(data, gameObject)).AddTo(this);
	}
}
