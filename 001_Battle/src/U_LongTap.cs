/*
 * Turns pointer input on a UI element into tap, long-press and release events. Pointer down fires
 * Tap and starts Update counting frames; reaching TapCallFrameCount fires Press. The later release
 * fires PressRelease after a long press and Release otherwise. Scroll items release on click and
 * other items on pointer up; leaving or disabling the element cancels the press.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class U_LongTap : MonoBehaviour, IPointerExitHandler, IPointerDownHandler,IPointerUpHandler,IPointerClickHandler
{
	[SerializeField, Range(1, 300)] 
	private int	_tapCallFrameCount;

	public	bool	IsScrollItem = false;				//ｽｸﾛｰﾙする場合はTrue
	public	bool	ClickLimit = false;					//押している間に特定距離以上指が移動した場合はクリックを無効にする
	public	float	ClickRange;							//押している間に移動した指との距離
	Vector3			tapPosition;
	GameObject		PressObject = null;
	public UnityEvent		Tap;						// 特定時間押し始めたイベント
	public UnityEvent		Press;						// 特定時間押し続けた場合に起動するイベント
	public UnityEvent		Release;					// 特定時間押してから離されたイベント
	public UnityEvent		PressRelease;				// 特定時間押してその後特定時間押しっぱなしの状態で離されたイベント

	public int TapCallFrameCount
	{
		get { return _tapCallFrameCount; }			// プロパティスキルによってゲッター
		set { _tapCallFrameCount = value; }			// プロパティスキルによってセッター
	}
	public bool IsPressed { get; set; }
	public bool IsPressRelease { get; set; }
	public int IsPressedCount { get; set; }

	void Update()
	{
		if(!IsPressed) return;

		if(IsPressed)
		{
			// With TapCallFrameCount 30, the count reaches 30 after 30 held frames and Press fires
			// on the next Update. Counting then stops because IsPressed is cleared.
			if(IsPressedCount >= TapCallFrameCount)
			{
				//押され続けていたら
				Press.Invoke();
				IsPressedCount = 0;
				IsPressed = false;
				IsPressRelease = true;
			}
			else
			{
				IsPressedCount++;
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		IsPressed = true;
		Tap.Invoke();
		tapPosition = eventData.position;
		PressObject = gameObject;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if(IsScrollItem)
		{
			//OnClickで処理される
			return;
		}
		// Only the object that received the pointer down may release; exit or disable clears
		// PressObject, which cancels the release.
		if (PressObject != gameObject)
		{
			//ダウンが送信されたオブジェクトと発動時のオブジェクトを比較
			return;
		}
		PressObject = null;

		if(outClickRange(eventData.position, tapPosition))
		{
			return;
		}

		release(eventData);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if(!IsScrollItem)
		{
			return;
		}

		if (PressObject != gameObject)
		{
			//ダウンが送信されたオブジェクトと発動時のオブジェクトを比較
			return;
		}
		PressObject = null;

		if(outClickRange(eventData.position, tapPosition))
		{
			return;
		}

		release(eventData);
	}

	private void release(PointerEventData eventData)
	{
		if(IsPressRelease)
		{
			PressRelease.Invoke();
		}
		else
		{
			Release.Invoke();
		}

		IsPressed = false;
		IsPressedCount = 0;
		IsPressRelease = false;
	}

	public void Log()
	{

	}
	public void OnPointerExit(PointerEventData eventData)
	{
		IsPressed = false;
		IsPressedCount = 0;
		IsPressRelease = false;
		PressObject = null;
		//押してる最中にジャンプしたらTRUEｲﾝｸﾞ残るから
	}

	void OnDisable()
	{
		//ロングタップの指を離さない状態でカードが消滅すると
		//次に出現したカードで指を離している状態になる
		//それの対策
		if(IsPressed)
		{
			IsPressed = false;
			IsPressedCount = 0;
			IsPressRelease = false;
			PressObject = null;
		}
	}

	/// <summary>
	/// Only when ClickLimit is set, a finger that moved further than ClickRange screen pixels from
	/// the down position suppresses the release.
	/// </summary>
	bool outClickRange(Vector3 current, Vector3 press)
	{
		if(ClickLimit == false)
			return false;

		var dis = current - press;
		return dis.magnitude > ClickRange;
	}
}
