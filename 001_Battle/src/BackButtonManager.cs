/*
 * Routes both the device Escape key and an on-screen back button to a stack of registered
 * callbacks, so each press runs only the most recently registered entry whose owning script still
 * exists. SetEvent pushes entries, PushBackButton plays that entry's sound, invokes it and pops
 * it, and the Delete methods remove entries by method name, by position or all at once. The
 * isEneble flag gates both inputs. SetCloneDate and SetPrevData set the whole stack aside and
 * later restore it underneath whatever was registered meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using System;
using System.Collections.Generic;

public class BackButtonManager : Singleton<BackButtonManager> 
{
	/// <summary>
	/// Defaults to false until Start sets it, so neither input fires before Start has run.
	/// </summary>
	private bool isEneble;
	private Button uiBackButton;

	private List<BackButtonDelegate> backButtonEventList = new List<BackButtonDelegate>();
	/// <summary>
	/// Holds the stack that SetCloneDate set aside until SetPrevData merges it back.
	/// </summary>
	private List<BackButtonDelegate> CloneBackButtonEventList = new List<BackButtonDelegate>();
	private GameObject uiBackButtonObj;

	public sealed class BackButtonDelegate
	{
		public MonoBehaviour targetSc;
		public Action action;
		public SE_NAME SeName;
	}

	void Start () 
	{
		#region 端末のバックボタン

		isEneble = true;
		// Escape only counts while no finger is touching the screen (touchCount below 1).
		this.UpdateAsObservable()
			.Where(_ => isEneble && Input.GetKeyDown(KeyCode.Escape) && Input.touchCount < 1)
			.Subscribe(_ =>
			{
				PushBackButton();
			});

		#endregion
	}

	#region UIバックボタン

	public void SetUIBackButton(Button button, GameObject _uiBackButtonObj)
	{
		// Only the first button handed in is bound; later calls return early, so the click stream
		// is never subscribed twice.
		if (uiBackButton != null)
		{
			return;
		}

		uiBackButton = button;
		uiBackButtonObj = _uiBackButtonObj;
		// First().Repeat() takes one click that passes the filter, then resubscribes, so each
		// accepted click calls PushBackButton once.
		uiBackButton.OnClickAsObservable()
			.Where(_ => isEneble && Singleton<GameUIManager>.Instance.IsButtonPushOk())
			.First()
			.Repeat()
			.Subscribe(_ => 
			{
				PushBackButton();
			});
	}

	public void UIBackButtonOnOff(bool isOn)
	{
		if (uiBackButtonObj != null)
		{
			uiBackButtonObj.SetActive(isOn);
		}
	}

	#endregion

	/*戻るボタンイベントにデータを格納
	*引数
	*_mono:MonoBehaviourクラスを継承したスクリプトをアタッチしているオブジェクトのスクリプト
	*_action:_monoクラスのメソッド（データ格納時にnullチェックを行うため）
	*_delAction:そのUIオブジェクトが消える際に指定のメソッドを実行
	*_seName:ボタン効果音指定
	*/
	public void SetEvent(MonoBehaviour _mono, Action _action, Action _delAction = null)
	{
		SetEvent(_mono, _action, SE_NAME.CANCEL, _delAction);
	}

	public void SetEvent(MonoBehaviour _mono, Action _action, SE_NAME _seName, Action _delAction = null)
	{
		// Removing the entry for _delAction first lets a caller replace its own handler, e.g.
		// SetEvent(this, Close, Close) leaves one Close entry instead of two.
		DeleteEvent(_delAction);
		var clone = new BackButtonDelegate();
		clone.targetSc = _mono;
		clone.action = _action;
		clone.SeName = _seName;
		backButtonEventList.Add(clone);
	}

	/* 戻るボタンデータ削除
　	*引数
	*_action:_mono.method。データ格納メソッドと同じものを使用する
	*/
	public void DeleteEvent(Action _action)
	{
		if(_action == null)
		{
			return;
		}

		// Scans from the newest entry, matches by method name only, skips entries whose script is
		// gone, and removes at most one entry.
		for (int i = backButtonEventList.Count - 1; i >= 0; i--)
		{
			if (backButtonEventList.Count <= 0)
			{
				break;
			}

			if (backButtonEventList[i].targetSc != null && 
				backButtonEventList[i].targetSc.gameObject != null && 
				backButtonEventList[i].action.Method.Name == _action.Method.Name)
			{
				backButtonEventList.Remove(backButtonEventList[i]);
				break;
			}
		}
	}

	public void DeleteLastEvent()
	{
		if (backButtonEventList.Count <= 0)
		{
			return;
		}

		backButtonEventList.RemoveAt(backButtonEventList.Count - 1);
	}

	public void DeleteFirstEvent()
	{
		if (backButtonEventList.Count <= 0)
		{
			return;
		}

		backButtonEventList.RemoveAt(0);
	}

	public void PushBackButton()
	{
		// Dead entries (script or GameObject gone) are dropped and the scan continues; the first
		// live entry is handled and the loop stops.
		for (int i = backButtonEventList.Count - 1; i >= 0; i--)
		{
			if (backButtonEventList[i].targetSc != null && backButtonEventList[i].targetSc.gameObject != null)
			{
				string methodName = backButtonEventList[i].action.Method.Name;
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[backButtonEventList[i].SeName]);
				backButtonEventList[i].action();
				// The callback may change the list itself, so the entry is removed only if index i
				// still exists and still holds the same method; e.g. with [A, B], if B's callback
				// deletes B the count drops to 1 and nothing more is removed.
				if (i < backButtonEventList.Count && backButtonEventList[i].action.Method.Name == methodName)
				{
					backButtonEventList.Remove(backButtonEventList[i]);
				}
				break;
			}
			else
			{
				backButtonEventList.RemoveAt(i);
			}

			if (backButtonEventList.Count <= 0)
			{
				break;
			}
		}
	}
	#region セッターゲッター

	public void SetEneble(bool _isEneble)
	{
		isEneble = _isEneble;
	}
	public bool GetEneble()
	{
		return isEneble;
	}
	#endregion

	public void ButtonListClear()
	{
		backButtonEventList.Clear();
	}

	public void SetCloneDate()
	{
		if (backButtonEventList.Count <= 0)
		{
			return;
		}

		// An empty stack returns early above, so a copy saved earlier is kept rather than
		// overwritten.
		CloneBackButtonEventList = new List<BackButtonDelegate>(backButtonEventList);
		backButtonEventList.Clear();
	}

	public void SetPrevData()
	{
		if (CloneBackButtonEventList.Count <= 0)
		{
			return;
		}

		if (backButtonEventList.Count > 0)
		{
			// Entries registered since the save are placed on top; saved [A, B] plus current [C]
			// gives [A, B, C], so C answers the next press.
			CloneBackButtonEventList.AddRange(backButtonEventList);
		}
		backButtonEventList = new List<BackButtonDelegate>(CloneBackButtonEventList);
		CloneBackButtonEventList.Clear();
	}
}
