/*
 * Builds confirmation popups from a resource prefab, attaches them under the root of the footer's
 * transform, and registers a back-button handler for each. A button press closes the popup,
 * removes the last back-button event, then subscribes the caller's positive or negative
 * observable. Closing blocks input and the back button until the close animation's "PopupFlag"
 * turns false, then restores both and destroys the popup object.
 */
using UnityEngine;
using System;
using UniRx;
namespace GuildChat
{
	public static class GuildInvitePopup
	{
		public static void CreateGuildInvite(
			IObservable<Unit> positive,
			IObservable<Unit> negative,
			string targetMessage
			)
		{
			GameObject popupWindow = null;
			
			// Null while the PopupModel is built; the callbacks capture this variable and read it
			// only when pressed, after ResourcesLoad below has assigned it.
			PopupObjects popupObject = null;
			
			PopupModel popup = PopupModel.Full
				(
					"ユニオン勧誘確認",
					targetMessage,
					"OK",
					"キャンセル",
					/* positive = */ () => {
						
						closePopupAsObservable(popupObject).Subscribe();
						
						// 戻るボタンを削除しておく.
						BackButtonManager.Instance.DeleteLastEvent();
						
						// OK押下時に実行したい処理を呼び出していく.
						if(positive != null)
						{
							// The subscription handle is not stored, so nothing here can dispose
							// it.
							positive.Subscribe();
						}
					},
					/* negative = */ () => {
						
						closePopupAsObservable(popupObject).Subscribe();
						
						// 戻るボタンを削除しておく.
						BackButtonManager.Instance.DeleteLastEvent();
						
						// キャンセル押下時に実行したい処理を呼び出していく.
						if(negative != null)
						{
							negative.Subscribe();
						}
					}
				);

			
			popupWindow = PopupObjects.ResourcesLoad("Popup02Medium", popup);
			
			popupObject = popupWindow.GetComponent<PopupObjects>();
			
			initRectTransform(popupWindow.GetComponent<RectTransform>(),
			                  FooderController.Instance.transform.root);
			
			// 戻るボタンのハンドラをセットしていく
			BackButtonManager.Instance.SetEvent(popupObject,
			                                    () => {
													// Unlike the buttons, the back handler only closes
													// the popup: it neither removes the last back-button
													// event nor runs the negative observable.
													closePopupAsObservable(popupObject).Subscribe();
												});
			
		}


		public static void CreateOneButton(string title, string message)
		{
			GameObject popupWindow = null;
			
			PopupObjects popupObject = null;
			
			// A single-button popup: empty second label, null negative callback and the
			// Popup01Medium prefab.
			PopupModel popup = PopupModel.Full(title, message, "OK", string.Empty,
				/* positive = */ () => {
					
					closePopupAsObservable(popupObject).Subscribe();
					
					// 戻るボタンを削除しておく.
					BackButtonManager.Instance.DeleteLastEvent();
				},
				null
			);
			
			popupWindow = PopupObjects.ResourcesLoad("Popup01Medium", popup);
			
			popupObject = popupWindow.GetComponent<PopupObjects>();
			
			initRectTransform(popupWindow.GetComponent<RectTransform>(),
			                  FooderController.Instance.transform.root);
			
			// 戻るボタンのハンドラをセットしていく
			BackButtonManager.Instance.SetEvent(popupObject,
			                                    () => {
													closePopupAsObservable(popupObject).Subscribe();
												});
			
		}
		
		/// <summary>
		/// Emits and completes at once, before the animation ends; the popup object is destroyed
		/// later, in the animation callback.
		/// </summary>
		private static IObservable<Unit> closePopupAsObservable(PopupObjects popup)
		{
			return Observable.Create<Unit>(
				(observer) =>
				{
					GameSceneManager.Instance.SetEventSystemEneble(false);
					
					// 閉じている間は戻るボタンを無効にしておく.
					BackButtonManager.Instance.SetEneble(false);
					
					popup.closeAnim.WaitBooleanEndEvent("PopupFlag",false,
					    () => 
						{
							GameSceneManager.Instance.SetEventSystemEneble(true);
							
							// 戻るボタンを有効に戻す.
							BackButtonManager.Instance.SetEneble(true);
							
							GameObject.Destroy(popup.gameObject);
						}
					);
					
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
					
					return Disposable.Empty;
				}
			); 
		}
		
		
		// resourcesをInstanceしたあとのRectTransformの初期化.
		private static void initRectTransform(RectTransform target, Transform parent)
		{
			target.SetParent(parent);
			GameUIManager.Instance.InitRectTransform(target.gameObject, Vector3.one);
			// Moves the popup to the end of its parent's children so it draws above earlier
			// siblings.
			target.SetAsLastSibling();
			target.sizeDelta = Vector2.zero;
		}

	}
}
