/*
 * Holds the prefabs, textures, materials and scene objects that the my-page screen uses, and
 * builds three confirmation popups that differ only in their message. Each popup method loads the
 * "Popup01Medium" resource, puts it under the GameUIManager canvas, and sets its title and
 * message. It then gives two ways to close the popup: the positive button, or a back-button event
 * registered with BackButtonManager. Both ways turn the back button off until the popup's
 * "PopupFlag" animation flag goes false, then turn it back on, run the optional callback and
 * destroy the popup. OnDestroy clears the references and unloads the listed textures and
 * materials.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class MypageObject : SingletonMonoBehaviour<MypageObject>
{
	public GameObject SceneUI;

	public GameObject Controller;

	public GameObject ChangeDatePopup;

	public Texture2D rapisTex;

	public Texture2D expItemTex;

	public Texture2D limitBreakTex;

	public GameObject GiftPopup;

	public GameObject GiftBasePopup;

	public GameObject ReceivePopup;

	public GameObject ReceiveGiftPopup;

	public GameObject MissionPopup;

	public GameObject MissionBasePopup;

	public GameObject MissionDetailPopup;

	public GameObject MissionReceivePopup;

	public GameObject LargeBanner;

	public GameObject SmallBanner;

	public GameObject BannerPageIcon;

	public Material halfTexMat;

	public Sprite[] pageSprite;

	public GameObject WebObject;

	public GameObject InfoPopup;

	public GameObject loginPopup;

	public GameObject comebackPopup;

	public GameObject RaidPopupPre;

	public GameObject TutoAlert;

	public GameObject MultiOpenTipsPopupPre;

	public GameObject TutoMovieDebug;

	public GameObject HintPopupPre;

	public List<Animator> animList = new List<Animator>();

	/// <summary>
	/// OnDestroy passes every entry to Resources.UnloadAsset and then empties the list, so the
	/// textures are released when this object is destroyed.
	/// </summary>
	public List<Texture> MypageTextureList = new List<Texture>();

	/// <summary>
	/// Released the same way as MypageTextureList when this object is destroyed.
	/// </summary>
	public List<Material> MypageMaterialList = new List<Material>();

	public GameObject LoginDailyMissionPre;

	public GameObject MissionCompEff;

	public GameObject UnityPartyV2Pre;

	public GameObject ScreenColliderPre;

	public GameObject CanvasUIRoot;

	public GameObject SceneUIObj { get; set; }

	public Sprite UnitBgSprite;

	public Camera UICamera;

	public GameObject PreparationCanvasPre;

	public Camera PreparationCamera;

	public GameObject TutorialManagerPre;

	public GameObject TutorialCollider;

	public GameObject TutorialCursol;

	public GameObject GuildSubscriptionEffectAsset;

	public Font ChiaroStdB;

	public GameObject ColliderPre;

	public GameObject Collider;

	public GameObject UnitListPre;

	public GameObject UnitList;

	public GameObject BackGroundObj;

	/// <summary>
	/// Shows "The event has ended." under the title "確認". The action runs once the popup has closed
	/// and may be null.
	/// </summary>
	public void MakeEventEndPopup(Action action)
	{
		// The resource must be a GameObject prefab with a RectTransform and a PopupObjects
		// component, or the calls below fail.
		GameObject popupObj = UnityEngine.Object.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
		RectTransform popupRect = popupObj.GetComponent<RectTransform>();
		popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		PopupObjects popup = popupObj.GetComponent<PopupObjects>();
		popup.titleText.text = "確認";
		popup.detailText.text = "イベントが終了しました。";
		// First() means only the first click counts. TakeUntilDestroy(this) ends the stream if
		// this singleton is destroyed, and AddTo(popupObj) disposes it with the popup.
		popup.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this)
			.Subscribe(delegate
			{
				// Removes the newest back-button event, which is the one set at the end of this
				// method unless another was set after it. This keeps the back key from starting a
				// second close.
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				// Back input stays off while the close animation plays and comes back on when it
				// ends.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					if (action != null)
					{
						action();
					}
					// The popup is destroyed after the callback, so the callback can still reach
					// it.
					MonoBehaviourCustom.Destroy(popupObj);
				});
			})
			.AddTo(popupObj);
		// The back-key path closes the popup the same way as the button path. It does not call
		// DeleteLastEvent, so BackButtonManager's own handling of this event is what removes it.
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (action != null)
				{
					action();
				}
				MonoBehaviourCustom.Destroy(popupObj);
			});
		}, SE_NAME.OK_SMALL, null);
	}

	/// <summary>
	/// Same flow as MakeEventEndPopup, with a message saying that no raid has appeared right now.
	/// </summary>
	public void MakeSmallRaidEventEndPopup(Action action)
	{
		GameObject popupObj = UnityEngine.Object.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
		RectTransform popupRect = popupObj.GetComponent<RectTransform>();
		popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		PopupObjects popup = popupObj.GetComponent<PopupObjects>();
		popup.titleText.text = "確認";
		popup.detailText.text = "現在レイドは出現しておりません。";
		popup.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this)
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					if (action != null)
					{
						action();
					}
					MonoBehaviourCustom.Destroy(popupObj);
				});
			})
			.AddTo(popupObj);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (action != null)
				{
					action();
				}
				MonoBehaviourCustom.Destroy(popupObj);
			});
		}, SE_NAME.OK_SMALL, null);
	}

	/// <summary>
	/// Same flow as MakeEventEndPopup, with a message saying that no raid boss has appeared right
	/// now.
	/// </summary>
	public void MakeRaidEventEndPopup(Action action)
	{
		GameObject popupObj = UnityEngine.Object.Instantiate(Resources.Load("Popup01Medium")) as GameObject;
		RectTransform popupRect = popupObj.GetComponent<RectTransform>();
		popupRect.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popupObj, Vector3.one);
		PopupObjects popup = popupObj.GetComponent<PopupObjects>();
		popup.titleText.text = "確認";
		popup.detailText.text = "現在レイドボスは出現しておりません。";
		popup.positiveBtn.OnClickAsObservable().First().TakeUntilDestroy(this)
			.Subscribe(delegate
			{
				Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					if (action != null)
					{
						action();
					}
					MonoBehaviourCustom.Destroy(popupObj);
				});
			})
			.AddTo(popupObj);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			popup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				if (action != null)
				{
					action();
				}
				MonoBehaviourCustom.Destroy(popupObj);
			});
		}, SE_NAME.OK_SMALL, null);
	}

	/// <summary>
	/// Clears references to the assigned objects and releases the assets tracked in the texture and
	/// material lists.
	/// </summary>
	private void OnDestroy()
	{
		SceneUI = null;
		Controller = null;
		ChangeDatePopup = null;
		rapisTex = null;
		expItemTex = null;
		limitBreakTex = null;
		GiftPopup = null;
		GiftBasePopup = null;
		ReceivePopup = null;
		ReceiveGiftPopup = null;
		MissionPopup = null;
		MissionBasePopup = null;
		MissionDetailPopup = null;
		MissionReceivePopup = null;
		LargeBanner = null;
		SmallBanner = null;
		BannerPageIcon = null;
		halfTexMat = null;
		pageSprite = null;
		WebObject = null;
		InfoPopup = null;
		loginPopup = null;
		comebackPopup = null;
		RaidPopupPre = null;
		TutoAlert = null;
		SceneUIObj = null;
		TutoMovieDebug = null;
		TutorialManagerPre = null;
		TutorialCollider = null;
		TutorialCursol = null;
		UnitBgSprite = null;
		// The entries are set to null but stay in the list, so animList.Count does not change.
		for (int i = 0; i < animList.Count; i++)
		{
			animList[i] = null;
		}
		for (int j = 0; j < MypageTextureList.Count; j++)
		{
			// Each texture is unloaded first, and the list is cleared afterwards so it no longer
			// holds references to the unloaded assets.
			Resources.UnloadAsset(MypageTextureList[j]);
		}
		MypageTextureList.Clear();
		for (int k = 0; k < MypageMaterialList.Count; k++)
		{
			Resources.UnloadAsset(MypageMaterialList[k]);
		}
		MypageMaterialList.Clear();
	}
}
