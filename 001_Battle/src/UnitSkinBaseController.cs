/*
 * Fills a skin card or skin detail popup for one unit from Data and SkinID: name, stat bonuses,
 * rarity frame, flavor text, equipped marker and a large portrait loaded as an asset bundle.
 * Tapping a card instantiates the popup prefab, which carries this same component and is filled
 * through its Init. The popup's confirm button posts the skin change to the server; on success it
 * runs the detail callback and UpdateAction, then closes the popup. A skin missing from the master
 * data gets fixed fallback name and flavor text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UnitSkinBaseController : MonoBehaviour
{
	public UserUnitData Data;

	public int SkinID;

	public LimitingDistanceClick Click;

	/// <summary>
	/// Indexed by unit rarity minus 1, so rarity 1 to 4 maps to entries 0 to 3.
	/// </summary>
	public Sprite[] RareritySprite = new Sprite[4];

	public UIAssetLoadController UnitImage;

	public GameObject Equiped;

	public Text SkinNameText;

	public Text HpBonusValueText;

	public Text AtkBonusValueText;

	public Text AgiBonusValueText;

	public Text FlavorText;

	public Image FrameImage;

	public GameObject UnitSkinDetailPopup;

	/// <summary>
	/// Passed on to the popup and called after a successful skin change.
	/// </summary>
	public Action UpdateAction;

	/// <summary>
	/// Made once and re-shown on later loads instead of being recreated.
	/// </summary>
	private GameObject UnitLoadingIcon;

	public void Init()
	{
		SkinDataModel skinDataModel = null;
		if (CacheManager.SkinMasterData.ContainsKey(SkinID.ToString()))
		{
			skinDataModel = CacheManager.SkinMasterData[SkinID.ToString()];
		}
		UnitParameter skinUpParameter = null;
		// SkinID 0 or no Data gives no bonus, so all three values show "0".
		if (Data != null && SkinID != 0)
		{
			skinUpParameter = Data.GetSkinUpParameter(SkinID);
		}
		if (SkinNameText != null)
		{
			SkinNameText.text = ((skinDataModel != null) ? skinDataModel.skin_name : "基本衣装");
		}
		if (HpBonusValueText != null)
		{
			HpBonusValueText.text = ((skinUpParameter != null) ? skinUpParameter.HP.ToString() : "0");
		}
		if (AtkBonusValueText != null)
		{
			AtkBonusValueText.text = ((skinUpParameter != null) ? skinUpParameter.Atk.ToString() : "0");
		}
		if (AgiBonusValueText != null)
		{
			AgiBonusValueText.text = ((skinUpParameter != null) ? skinUpParameter.Agi.ToString() : "0");
		}
		if (FrameImage != null)
		{
			FrameImage.sprite = RareritySprite[Data.unitDM.rarity - 1];
		}
		if (FlavorText != null)
		{
			FlavorText.text = ((skinDataModel != null) ? skinDataModel.skin_txt : (Data.unitDM.nickname + " " + Data.unitDM.name + "の基本衣装"));
		}
		UnitImage.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64B512x512;
		UnitAssetPath unitAsset = new UnitAssetPath(Data.unitDM.id, SkinID);
		string unitTanzakuBigAssetPath = GMSingleton<GameManager>.Instance.IconLoader.GetUnitTanzakuBigAssetPath(unitAsset);
		// Restarting by name cancels a portrait load still running from an earlier Init.
		StopCoroutine("LoadImage");
		StartCoroutine("LoadImage", unitTanzakuBigAssetPath);
		if (Equiped != null)
		{
			if (SkinID == Data.skin_id)
			{
				Equiped.SetActive(true);
			}
			else
			{
				Equiped.SetActive(false);
			}
		}
		// Only a tappable card continues past this point to wire a tap handler.
		if (!(Click != null))
		{
			return;
		}
		Click.OnClick = new LimitingDistanceClick.LimitClick();
		// Taps with two or more touches or while Escape is held are ignored; each accepted tap
		// plays the sound and opens the popup.
		Click.OnClick.AsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First()
			.Repeat()
			.Subscribe(delegate
			{
				Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
				InstanceSkinPopup();
			});
	}

	public void DetailInit(bool canOpenDetail)
	{
		// Entries of the owned-skin list have no unit given; it is the owned unit of the skin's chara.
		if (Data == null && CacheManager.SkinMasterData.ContainsKey(SkinID.ToString()))
		{
			Data = Singleton<GameDataManager>.Instance.userUnitData.GetUnitData(CacheManager.SkinMasterData[SkinID.ToString()].chara_id);
		}
		Init();
	}

	private IEnumerator LoadImage(string path)
	{
		// The old portrait is cleared first so it is not shown while the new one loads.
		UnitImage.GetComponent<RawImage>().texture = null;
		if (UnitLoadingIcon == null)
		{
			UnitLoadingIcon = UnitImage.MakeAssetLoadingObjDontDestroyAtNotActive(UnitImage.LoadUIsize, UnitImage.transform);
		}
		else
		{
			UnitLoadingIcon.SetActive(true);
		}
		// The using block disposes the response after the wait, whether or not the load failed.
		using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path))
		{
			while (!response.IsDone)
			{
				yield return null;
			}
			if (response.Error == null)
			{
				RawImage tex = UnitImage.GetComponent<RawImage>();
				if (tex != null)
				{
					// The as cast leaves the texture null if the bundle is not a Texture2D.
					tex.texture = response.AssetBundle as Texture2D;
				}
			}
		}
		UnitImage.DestroyAssetLoadParentObj();
	}

	public void UpdateData(UserUnitData data)
	{
		Data = data;
		// Only the equipped marker is refreshed; texts and the portrait stay as Init set them.
		if (SkinID == Data.skin_id)
		{
			Equiped.SetActive(true);
		}
		else
		{
			Equiped.SetActive(false);
		}
	}

	private void InstanceSkinPopup()
	{
		GameObject popup = (GameObject)UnityEngine.Object.Instantiate(UnitSkinDetailPopup);
		popup.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
		Singleton<GameUIManager>.Instance.InitRectTransform(popup, Vector3.one);
		PopupObjects pop = popup.GetComponent<PopupObjects>();
		// The popup's own controller receives this card's skin, unit and UpdateAction before its
		// Init runs.
		UnitSkinBaseController con = popup.GetComponent<UnitSkinBaseController>();
		con.SkinID = SkinID;
		con.Data = Data;
		con.UpdateAction = UpdateAction;
		con.Init();
		// Confirm is disabled when this skin is already equipped.
		if (Data.skin_id == SkinID)
		{
			pop.positiveBtn.interactable = false;
		}
		pop.positiveBtn.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate
		{
			// The request coroutine runs on this card, not on the popup. Its end action closes the
			// popup after the close animation and restores the back-button state.
			StartCoroutine(SkinChangeCoroutine(delegate
			{
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
				{
					UnityEngine.Object.Destroy(popup);
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					Singleton<BackButtonManager>.Instance.SetPrevData();
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
				});
			}));
		})
			.AddTo(this);
		// Cancel removes the back-button event at once, then destroys the popup when the close
		// animation ends.
		pop.negativeBtn.OnClickAsObservable().Where((Unit _) => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();
			pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				UnityEngine.Object.Destroy(popup);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		})
			.AddTo(this);
		Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
		{
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			pop.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
			{
				UnityEngine.Object.Destroy(popup);
				Singleton<BackButtonManager>.Instance.SetEneble(true);
			});
		});
	}

	private IEnumerator SkinChangeCoroutine(Action EndAction)
	{
		// The back button stays disabled for the whole request and also after success.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Dictionary<string, string> QueryParams = new Dictionary<string, string>();
		int id = SkinID;
		// The server receives the user unit id and the chosen skin id.
		QueryParams.Add("user_unit_id", Data.id.ToString());
		QueryParams.Add("skin_id", SkinID.ToString());
		Singleton<GameDataManager>.Instance.isConnect = true;
		Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
		Singleton<BackButtonManager>.Instance.SetCloneDate();
		using (NetworkManager.NetworkResponse data = Singleton<NetworkManager>.Instance.Download(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/unit/skin/change", QueryParams))
		{
			while (!data.IsDone)
			{
				yield return 0;
			}
			// Only on success are the loading window removed and the three callbacks run, in
			// order: detail callback with the user unit id, UpdateAction, then EndAction.
			if (data.Error == null)
			{
				Singleton<GameDataManager>.Instance.isConnect = false;
				Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				if (Singleton<UnitDetailDataV2>.Instance.ChangeSkinCallback != null)
				{
					Singleton<UnitDetailDataV2>.Instance.ChangeSkinCallback(Data.id);
				}
				if (UpdateAction != null)
				{
					UpdateAction();
				}
				if (EndAction != null)
				{
					EndAction();
				}
			}
		}
	}
}
