/*
 * Shows the terms of use in a web view inside a popup. SetUserPolicy builds the popup and collects
 * its parts by child name. Once the open animation ends, GetUserPolicy creates the web view with
 * margins computed from the popup's WebViewArea, and wires both the close button and the back
 * button to tear it down. The margin helpers read WebViewAreaRect, so SetUserPolicy must run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using UnityEngine.Events;

/// <summary>
/// ウェブビューを使用して利用規約を表示する
/// </summary>
public class UserPolicyManager : Singleton<UserPolicyManager>
{

	private const string baseUrl = "api/web_view/terms";		//!< 利用規約html接続時のURL

	private RectTransform windowBaseRect;
	private RectTransform WebViewAreaRect;
	private RectTransform imgObjRect;

	private WebViewManager com;
	public GameObject WebObject;

    public void SetUserPolicy()
    {
			GameObject popup = Instantiate(SingletonMonoBehaviour<TitleObjects>.Instance.UserPolicyPref) as GameObject;
			RectTransform popupRect = popup.GetComponent<RectTransform>();
			popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
			popupRect.localPosition = Vector3.zero;
			popupRect.localScale = Vector3.one;
			popupRect.sizeDelta = Vector3.zero;

			Button okButton = null;
			OnEventWaitAnimator waitAnim = null;

			// Searches inactive children too; the prefab must contain a child named Root, since
			// waitAnim is used right after the loop.
			Transform[] parts = popup.GetComponentsInChildren<Transform>(true);
			foreach (var j in parts)
			{
				if (j.name == "TitleText")
				{
					Text text = j.GetComponent<Text>();
					text.text = "利用規約";
				}
				if (j.name == "CloseBtn")
				{
					okButton = j.GetComponent<Button>();
				}
				else if (j.name == "Root")
				{
					waitAnim = j.GetComponent<OnEventWaitAnimator>();
				}
				else if (j.name == "WebViewArea")
				{
					WebViewAreaRect = j.GetComponent<RectTransform>();
				}
				else if (j.name == "Image")
				{
					imgObjRect = j.GetComponent<RectTransform>();
				}
			}

			waitAnim.WaitBooleanEndEvent("PopupFlag", true, () =>
			{
				GetUserPolicy(popup, okButton, waitAnim);
			});
    }

		private void GetUserPolicy(GameObject pop, Button button, OnEventWaitAnimator anim)
		{

			GameObject webObj = Instantiate(WebObject);
			WebViewManager com = webObj.GetComponent<WebViewManager>();

			string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + baseUrl;

			url = Singleton<NetworkManager>.Instance.GetWebviewUrl(url, true);

			com.WebSet(url, GetHeightSize(1), GetHeightSize(-1), GetWidthSize(-1), GetWidthSize(1));

			// The close button acts once: it drops the back event, blocks the back button while
			// the popup animates closed, and re-enables it after the popup is destroyed.
			button.OnClickAsObservable().First().Subscribe(_ =>
			{
			    Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			    Singleton<BackButtonManager>.Instance.SetEneble(false);
			    com.Reflesh();
			    Destroy(webObj);
				webObj = null;

			    anim.WaitBooleanEndEvent("PopupFlag", false, () =>
			    {
				    Destroy(pop);
			        Singleton<BackButtonManager>.Instance.SetEneble(true);
                });
				
			}).AddTo(button.gameObject);

		    // The back button path removes the web view and popup the same way but leaves the back
		    // button's enabled state alone.
		    Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
		    {
		        com.Reflesh();
		        Destroy(webObj);
				webObj = null;

		        anim.WaitBooleanEndEvent("PopupFlag", false, () =>
		        {
		            Destroy(pop);
		        });

			}, () => 
		    {

		    });
		}

		public int GetWidthSize(int isPlus)
		{
			RectTransform canvRect = Singleton<GameUIManager>.Instance.Canvas.GetComponent<RectTransform>();
			int width = (int)canvRect.sizeDelta.x;
			int y_ = (int)WebViewAreaRect.sizeDelta.x;
			float cacheUIWidth = 1.0f - ((float)y_ / canvRect.sizeDelta.x);
			// Half of the stored screenWidth share not covered by WebViewArea. Example: a canvas
			// 1000 wide with an area 800 wide and screenWidth 1080 gives (1 − 0.8) × 1080 × 0.5 =
			// 108.
			float returnValue = PlayerPrefs.GetInt("screenWidth") * cacheUIWidth * (0.5f);

			return (int)returnValue;
		}

		public int GetHeightSize(int isPlus)
		{

			RectTransform canvRect = Singleton<GameUIManager>.Instance.Canvas.GetComponent<RectTransform>();
			int height = (int)canvRect.sizeDelta.y;
			int y = (int)WebViewAreaRect.localPosition.y;
			int y_ = (int)WebViewAreaRect.sizeDelta.y;
			float cacheUIHeight = 1.0f - ((float)y_ / canvRect.sizeDelta.y);
			float returnValue = PlayerPrefs.GetInt("screenHeight") * cacheUIHeight * (0.5f);
			// The area's vertical offset shifts the margin. With screenHeight 1920, canvas height
			// 1000, area height 800 and y 50, isPlus 1 gives 192 − 50 = 142 and isPlus −1 gives
			// 242.
			returnValue -= (y * isPlus);

			return (int)returnValue;
		}


}
