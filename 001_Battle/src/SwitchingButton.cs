/*
 * Toggle button: when Interactable is true, a click flips isOn and plays the switch sound. Each
 * change of isOn hides ActiveObj and shows NoActiveObj when on, and does the reverse when off.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SwitchingButton : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	private bool _isOn;
	public bool isOn
	{
		get { return _isOn; }

		set
		{
			_isOn = value;
			SetActiveObj();
		}
	}

	public GameObject[] ActiveObj;
	
	public GameObject[] NoActiveObj;

	public bool Interactable = true;
	
	void Awake()
	{
		SetActiveObj();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!Interactable)
		{
			return;
		}

		isOn = !isOn;

		Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SWITCH]);
	}

	private void SetActiveObj()
	{
		foreach(var obj in ActiveObj)
		{
			obj.SetActive(!isOn);
		}

		foreach(var obj in NoActiveObj)
		{
			obj.SetActive(isOn);
		}
	}
}
