using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Buttonの連続処理切り替え
/// </summary>
public class LobbyButtonManager : Singleton<LobbyButtonManager>
{
	/// <summary>
	/// クリック後処理したかどうか
	/// </summary>
	public bool isDown;

	/// <summary>
	/// ボタンに連続クリック防止付きの処理を登録する
	/// </summary>
	/// <param name="mono">モノ</param>
	/// <param name="button">ボタン</param>
	/// <param name="action">処理</param>
	public void SetButton(MonoBehaviour mono, Button button, UnityAction action)
	{
		button.OnClickAsObservable()
			.Where((x) =>
			{
				// isDown is shared by every button registered here. Once one fires, all of them
				// stay blocked until something resets isDown to false.
				return !isDown && Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape);
			})
			.First()
			.Repeat()
			.TakeUntilDestroy(mono)
			.Subscribe(_ =>
			{
				// クリック処理
				isDown = true;
				action();
			});
	}

	/// <summary>
	/// クリック判定に連続クリック防止付きの処理を登録する
	/// </summary>
	/// <param name="mono">モノ</param>
	/// <param name="click">クリック判定</param>
	/// <param name="action">処理</param>
	public void SetLimitDistanceClick(MonoBehaviour mono, LimitingDistanceClick click, UnityAction action)
	{
		click.OnClick
			.AsObservable()
			.Where((x) =>
			{
				return !isDown && UnityEngine.Input.touchCount < 2 && !UnityEngine.Input.GetKey(KeyCode.Escape);
			})
			.First()
			.Repeat()
			.TakeUntilDestroy(mono)
			.Subscribe(_ =>
			{
				// クリック処理
				isDown = true;
				action();
			});
	}
}
