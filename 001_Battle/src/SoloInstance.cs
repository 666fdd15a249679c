/*
 * Builds the Solo-mode map, player and UI objects from prefabs held by the SoloObject singleton,
 * and records the resulting screen state in SoloData (mode, StepType) and BackButtonManager.
 * CreateStep makes a map step and, when that step is the user's saved map position, calls
 * CreatePlayerIcon. CreatePlayerIcon replaces the player symbol and restarts the SetPlayer
 * coroutine, which loads the party leader's model, parents it under PlayerUnit and surrounds it
 * with four black-tinted copies. The unit and shadow materials are cloned once per load, shared
 * across renderers and kept in fields so the next load and OnDestroy can free them. The popup
 * builders wire a confirm button and a back-button handler that both wait for the close animation
 * before running the caller's action and destroying the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;
using System.Linq;
using System;
using Solo;
using UniRx;

// 実体生成用
public class SoloInstance : Singleton<SoloInstance>
{
	/// <summary>
	/// Listeners added by WaitBooleanEndEvent; the first _WaitBooleanEndEent coroutine to finish
	/// invokes and clears all of them, so listeners queued by overlapping calls fire together.
	/// </summary>
	public UnityEvent EndEvent;

	/// <summary>
	/// Instantiates pre under tr, configures it by type, and adds the player icon when the step is
	/// the saved current map. A null data means the step describes ctrlWorld.MapData instead.
	/// </summary>
	public GameObject CreateStep( GameObject pre, Transform tr, Solo.SoloData.STEP_TYPE type = Solo.SoloData.STEP_TYPE.NONE, MapDataModel data = null )
	{
		// SetParent keeps the world position by default, so scale, offsets and position are reset
		// afterwards; zero offsets stretch the step to fill its parent's anchors.
		GameObject newStep = GameObject.Instantiate( pre );
		newStep.transform.SetParent( tr );
		RectTransform rect = newStep.GetComponent<RectTransform>();
		rect.localScale = Vector3.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		rect.localPosition = Vector3.zero;

		// The prefab must carry an Animator; NONE and any type not listed below leave StepFlag
		// untouched.
		var step = newStep.GetComponent<Animator>();
		// コンポーネント追加するならここ
		switch( type )
		{
		// Battle steps take type_id as their controller id, unlike treasure steps, which take the
		// map id.
		case Solo.SoloData.STEP_TYPE.BATTLE:
			step.SetInteger( "StepFlag", 1 );
			if( data == null )
			{
				newStep.GetComponent<SoloBattleStepController>().id = Singleton<Solo.SoloData>.Instance.ctrlWorld.MapData.type_id;
			}
			else
			{
				newStep.GetComponent<SoloBattleStepController>().id = data.type_id;
			}
			break;
		// Requires a child named "TreasureImage"; if it is missing, FindChild returns null and the
		// .gameObject access throws. The click component goes on the image and the button on the
		// step.
		case Solo.SoloData.STEP_TYPE.TRESURE:
			GameObject img = newStep.transform.FindChild( "TreasureImage" ).gameObject;
			step.SetInteger( "StepFlag", 1 );
			SoloTresureButton sto = newStep.AddComponent<SoloTresureButton>();
			sto.ldc = img.AddComponent<LimitingDistanceClick>();
			if( data == null )
			{
				sto.id = Singleton<Solo.SoloData>.Instance.ctrlWorld.MapData.id;
			}
			else
			{
				sto.id = data.id;
			}
			img.GetComponent<Image>().color = new Color( 1, 1, 1, 1 );
			break;
		// Hidden treasure gets a grey tint and no button; the CanvasGroup with blocksRaycasts off
		// stops the step and its children from receiving clicks.
		case Solo.SoloData.STEP_TYPE.HIDE_TRESURE:
			GameObject treasureImg = newStep.transform.FindChild( "TreasureImage" ).gameObject;
			step.SetInteger( "StepFlag", 1 );
			treasureImg.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
			CanvasGroup canvas = newStep.AddComponent<CanvasGroup>();
			canvas.interactable = true;
			canvas.blocksRaycasts = false;
			break;
		case Solo.SoloData.STEP_TYPE.STEP_DONT_PLACE:
			step.SetInteger( "StepFlag", 1 );
			break;
		}

		// Falls back to map id 1 when no position is saved for this area and difficulty pair, both
		// used as string keys.
		int currentMapId = 1;

		var userMapPosition = Singleton<GameDataManager>.Instance.userMapPosition.GetData( Singleton<Solo.SoloData>.Instance.CurrentAreaId.ToString(), ( (int)Singleton<Solo.SoloData>.Instance.Difficulty ).ToString() );
		if( userMapPosition != null )
		{
			currentMapId = (int)userMapPosition.mapId;
		}
		// Example: saved mapId 5 and a step whose id is 5 gets the player icon with camera focus;
		// any other step gets none.
		if( data == null && Singleton<Solo.SoloData>.Instance.ctrlWorld.MapData.id == currentMapId )
		{
			this.CreatePlayerIcon( newStep.transform, tr, true );
		}
		else if( data != null && data.id == currentMapId )
		{
			this.CreatePlayerIcon( newStep.transform, tr, true );
		}
		return newStep;
	}

	// カメラのことは知らない。外部からキャメラにセットして
	public void CreatePlayerIcon( Transform Parent, Transform PosTr, bool isCamera = true, Vector3 vPos = new Vector3() )
	{
		// Raised here and lowered by SetPlayer after one frame.
		Singleton<Solo.SoloData>.Instance.ctrlWorld.isUnitLoad = true;

		Vector3 OldPos = new Vector3();
		// The old player's position is kept as the fallback when PosTr is null.
		if( Singleton<SoloObject>.Instance.Player != null )
		{
			OldPos = Singleton<SoloObject>.Instance.Player.transform.position;
			MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.Player );
			Singleton<SoloObject>.Instance.Player = null;
		}

		// The new symbol hangs under PlayerCamera and starts at World's position; SetPlayer later
		// adds the unit as a child of it.
		GameObject newPlayerIcon = GameObject.Instantiate( Singleton<SoloObject>.Instance.PlayerSymbolPre );
		newPlayerIcon.transform.SetParent( Singleton<Solo.SoloData>.Instance.PlayerCamera.transform );
		Singleton<SoloObject>.Instance.Player = newPlayerIcon;
		Singleton<SoloObject>.Instance.Player.transform.position = Singleton<SoloObject>.Instance.World.transform.position;

		// ユニットのポジション決めて
		Vector3 pos = PosTr == null ? OldPos : PosTr.position;

		// カメラ寄らせて
		if( isCamera )
		{
			Singleton<Solo.SoloData>.Instance.ctrlWorld.FocusFirstPosition( PosTr );
		}

		// ユニット作る
		if( oldSetPlayer != null )
		{
			StopCoroutine( oldSetPlayer );
		}
		oldSetPlayer = SetPlayer( PosTr, vPos, pos );
		StartCoroutine( oldSetPlayer );
	}


	/// <summary>
	/// Enumerator of the running SetPlayer, kept so CreatePlayerIcon can stop it.
	/// </summary>
	IEnumerator oldSetPlayer = null;
	/// <summary>
	/// Materials cloned during each SetPlayer and shared by every matching renderer; each is
	/// destroyed before the next load replaces it.
	/// </summary>
	private Material PlayerMat;
	private Material WeaponMat;
	private Material PlayerShadowMat;
	private Material PlayerShadowWeaponMat;
	/// <summary>
	/// Step transform from the last SetPlayer call; null when that call had no step.
	/// </summary>
	private Transform PlayerTr;

	/// <summary>
	/// Snaps the unit back onto its step; does nothing until SetPlayer has stored a step transform
	/// and created PlayerUnit.
	/// </summary>
	public void SetPlayerPosition()
	{
		if( PlayerTr == null || Singleton<SoloObject>.Instance.PlayerUnit == null )
		{
			return;
		}
		Singleton<SoloObject>.Instance.PlayerUnit.transform.position = PlayerTr.position;
	}


	/// <summary>
	/// Position choice: with isChangeDifficulty set, changePos wins; otherwise tr's position, or
	/// pos (CreatePlayerIcon's vPos, default zero) when tr is null.
	/// </summary>
	IEnumerator SetPlayer( Transform tr, Vector3 pos, Vector3 changePos = new Vector3() )
	{
		UnitAndWeapon ub = null;

		var currentPartyId = Singleton<UserDataController>.Instance.CurrentPartyId;
		var partyData = Singleton<GameDataManager>.Instance.partyData.GetData( currentPartyId );
		// leaderIndex selects the leader's user unit id, which keys userUnitData to reach the
		// master unit_id and skin_id.
		var leaderId = partyData.GetleaderId( partyData.leaderIndex );
		Singleton<Solo.SoloData>.Instance.CurrentLeaderUnitId = Singleton<GameDataManager>.Instance.userUnitData.Data[leaderId].unit_id;
		// Waits one frame before clearing isUnitLoad.
		yield return 0;
		Singleton<Solo.SoloData>.Instance.ctrlWorld.isUnitLoad = false;

		// ユニットの親になりつつ、ユニット自信の座標決められるプレイヤー
		GameObject playerClone = GameObject.Instantiate( Singleton<SoloObject>.Instance.PlayerSymbolPre );
		playerClone.transform.SetParent( Singleton<SoloObject>.Instance.Player.transform );
		playerClone.transform.position = Singleton<Solo.SoloData>.Instance.isChangeDifficulty ? changePos : ( tr != null ? tr.position : pos );
		playerClone.transform.localScale = new Vector3( 0.75f, 0.75f, 0.75f );
		Singleton<SoloObject>.Instance.PlayerUnit = playerClone;

		PlayerTr = tr;

		// A UIAssetLoadController is added to Player on each call, and any earlier loading
		// indicator is destroyed before a new one is placed at the unit's position.
		UIAssetLoadController CtrlAsset = Singleton<SoloObject>.Instance.Player.AddComponent <UIAssetLoadController>();
		if( Singleton<SoloObject>.Instance.UnitLoadObj != null )
		{
			MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.UnitLoadObj );
		}
		Singleton<SoloObject>.Instance.UnitLoadObj = CtrlAsset.MakeAssetLoadingObj( LoadingController.LOAD_UI_SIZE.L48x48BC, Singleton<SoloObject>.Instance.Player.transform );
		Singleton<SoloObject>.Instance.UnitLoadObj.transform.position = playerClone.transform.position;

		// Puts the indicator and all its children, inactive ones included, on layer 0.
		Transform[] checks = Singleton<SoloObject>.Instance.UnitLoadObj.GetComponentsInChildren<Transform>( true );
		foreach( Transform child in checks )
		{
			child.gameObject.layer = 0;
		}
		// Waits for the mini-unit load; the callback stores the result in ub.
		yield return StartCoroutine( Singleton<SoloAssetBundleController>.Instance.AssetLoadMiniUnit(
			( (LitJson.JsonData)Singleton<Solo.SoloData>.Instance.CurrentLeaderUnitId ).ToInt32(),
			Singleton<GameDataManager>.Instance.userUnitData.Data[leaderId].skin_id,
			( UnitAndWeapon go ) =>
			{
				ub = go;
			}
			) );
		// If loading gave no unit, the coroutine ends here and the loading indicator is left in
		// place.
		if( ub == null )
		{
			yield break;
		}

		// The loading indicator is removed only once a unit has arrived.
		CtrlAsset.DestroyAssetLoadObj();
		MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.UnitLoadObj );
		Singleton<SoloObject>.Instance.UnitLoadObj = null;

		GameObject unit = ub.UnitObj;
		unit.transform.SetParent( Singleton<SoloObject>.Instance.PlayerUnit.transform );
		unit.transform.localPosition = Vector3.zero;
		// Master size scales x and y only; z stays 1.
		float size = ( (LitJson.JsonData)CacheManager.UnitMasterData[Singleton<Solo.SoloData>.Instance.CurrentLeaderUnitId.ToString()].size ).ToSingle();
		unit.transform.localScale = new Vector3( size, size, 1.0f );

		// The model must have an Animation with an "Idle" clip; the Animator is optional.
		Animation anim = unit.GetComponent<Animation>();
		Animator animator = unit.GetComponent<Animator>();

		if( animator != null )
		{
			animator.SetBool( "WorldSpaceEffect", false );
		}
		anim["Idle"].time = 0;
		anim["Idle"].speed = 1;
		anim.Play( "Idle" );

		// Frees the materials from the previous load before new ones are cloned.
		if( PlayerMat != null )
		{
			GameObject.DestroyImmediate( PlayerMat );
			PlayerMat = null;
		}
		if( PlayerShadowMat != null )
		{
			GameObject.DestroyImmediate( PlayerShadowMat );
			PlayerShadowMat = null;
		}
		if( WeaponMat != null )
		{
			GameObject.DestroyImmediate( WeaponMat );
			WeaponMat = null;
		}

		if( PlayerShadowWeaponMat != null )
		{
			GameObject.DestroyImmediate( PlayerShadowWeaponMat );
			PlayerShadowWeaponMat = null;
		}
		// Renderers under names containing "UniqueEff" keep their own materials. Names with
		// "weapon" share WeaponMat and other renderers share PlayerMat, each cloned from the first
		// renderer of its kind.
		Transform[] unitChildren = unit.GetComponentsInChildren<Transform>( true );
		foreach( Transform child in unitChildren )
		{
			if( child.name.HasString( "UniqueEff" ) )
			{
				continue;
			}
			if( child.name.HasString( "weapon" ) && child.GetComponent<Renderer>() != null && child.GetComponent<Renderer>().material != null )
			{
				if( WeaponMat == null )
				{
					WeaponMat = new Material( child.GetComponent<Renderer>().material );
				}
				child.GetComponent<Renderer>().material = WeaponMat;
			}
			else if( child.GetComponent<Renderer>() != null && child.GetComponent<Renderer>().material != null )
			{
				if( PlayerMat == null )
				{
					PlayerMat = new Material( child.GetComponent<Renderer>().material );
				}
				child.GetComponent<Renderer>().material = PlayerMat;
			}
		}


		// Four copies of the already re-materialled model go under PlayerUnit, offset by 0.04
		// along +x, -x, +y and -y with z of 1; SetPlayerShadow reapplies the same offsets.
		for( int i = 0; i < 4; ++i )
		{
			GameObject Obj = (GameObject)GameObject.Instantiate( ub.UnitObj, Vector3.zero, ub.UnitObj.transform.localRotation );
			Obj.transform.SetParent( Singleton<SoloObject>.Instance.PlayerUnit.transform );
			Obj.transform.localPosition = Vector3.zero;
			Obj.transform.localScale = new Vector3( size, size, 1.0f );

			Animation sAnim = Obj.GetComponent<Animation>();
			Animator sAnimator = Obj.GetComponent<Animator>();
			sAnim["Idle"].time = 0;
			sAnim["Idle"].speed = 1;
			sAnim.Play( "Idle" );

			Transform[] fixChildren = Obj.GetComponentsInChildren<Transform>( true );
			foreach( Transform child in fixChildren )
			{
				if( child.name.HasString( "UniqueEff" ) )
				{
					continue;
				}
				if( child.name.HasString( "weapon" ) && child.GetComponent<Renderer>() != null && child.GetComponent<Renderer>().material != null )
				{
					if( PlayerShadowWeaponMat == null )
					{
						PlayerShadowWeaponMat = new Material( child.GetComponent<Renderer>().material );
						// Shadow materials are opaque black clones, made once per load and shared
						// by all four copies.
						PlayerShadowWeaponMat.color = new Color( 0, 0, 0, 1.0f );
					}
					child.GetComponent<Renderer>().material = PlayerShadowWeaponMat;
				}
				else if( child.GetComponent<Renderer>() != null && child.GetComponent<Renderer>().material != null )
				{
					if( PlayerShadowMat == null )
					{
						PlayerShadowMat = new Material( child.GetComponent<Renderer>().material );
						PlayerShadowMat.color = new Color( 0, 0, 0, 1.0f );
					}
					child.GetComponent<Renderer>().material = PlayerShadowMat;
				}
			}

			if( i == 0 )
			{
				Obj.transform.localPosition = new Vector3( 0.04f, 0, 1 );
			}
			else if( i == 1 )
			{
				Obj.transform.localPosition = new Vector3( -0.04f, 0, 1 );
			}
			else if( i == 2 )
			{
				Obj.transform.localPosition = new Vector3( 0, 0.04f, 1 );
			}
			else if( i == 3 )
			{
				Obj.transform.localPosition = new Vector3( 0, -0.04f, 1 );
			}
			// UnitShadows must have at least four slots.
			Singleton<SoloObject>.Instance.UnitShadows[i] = Obj;

			// Copies also get UniqueEff_off set, unlike the main model.
			if( sAnimator != null )
			{
				sAnimator.SetBool( "WorldSpaceEffect", false );
				sAnimator.SetBool( "UniqueEff_off", true );
			}
		}
	}

	// 次に進めるよ
	public void NextIcon( GameObject Area )
	{
		// Only one next icon exists at a time; the earlier one is destroyed first.
		if( Singleton<SoloObject>.Instance.NextNewIcon != null )
		{
			MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.NextNewIcon );
			Singleton<SoloObject>.Instance.NextNewIcon = null;
		}
		GameObject newNextIcon = GameObject.Instantiate( Singleton<SoloObject>.Instance.NextStoryPre );
		newNextIcon.transform.SetParent( Area.transform );
		RectTransform rect = newNextIcon.GetComponent<RectTransform>();
		rect.localScale = Vector3.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		// Placed 100 units above the area's centre, with StepFlag 0 unlike map steps.
		rect.localPosition = new Vector3( 0, 100, 0 );
		var anim = newNextIcon.GetComponent<Animator>();
		anim.SetInteger( "StepFlag", 0 );
		Singleton<SoloObject>.Instance.NextNewIcon = newNextIcon;

		// At tutorial values 13 and 26 an arrow cursor of variant 2 is added beside the icon,
		// scaled to 0.6 and tilted 35 degrees.
		if( Singleton<GameDataManager>.Instance.userData.Tutorial == 13 || Singleton<GameDataManager>.Instance.userData.Tutorial == 26 )
		{
			GameObject newCursol = Singleton<SoloInstance>.Instance.InstanceTutorialCursol( 2 );
			newCursol.transform.SetParent( Area.transform );
			RectTransform rect2 = newCursol.GetComponent<RectTransform>();
			rect2.localScale = new Vector3( 0.6f, 0.6f, 0.6f );
			rect2.localPosition = new Vector3( -50, 45, 0 );
			rect2.localEulerAngles = new Vector3( 0, 0, 35 );
		}
	}

	// ストリーリーリストだよ
	public void SetSelectStory()
	{
		// Stretches the story list over Root and draws it last among Root's children, then sets
		// mode SELECT_STORY and StepType AREA.
		GameObject newStory = GameObject.Instantiate( Singleton<SoloObject>.Instance.SelectStoryPre );
		newStory.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		RectTransform rect = newStory.GetComponent<RectTransform>();
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		newStory.transform.SetAsLastSibling();
		Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.SELECT_STORY;
		Singleton<Solo.SoloData>.Instance.StepType = SoloData.STEP_TYPE.AREA;
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
	}

	// クエストリストだよ
	public void SetSelectQuest()
	{
		// Same as SetSelectStory but sized through InitRectTransform, and StepType is left
		// unchanged.
		GameObject newQuest = GameObject.Instantiate( Singleton<SoloObject>.Instance.SelectQuestPre );
		newQuest.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newQuest );
		newQuest.transform.SetAsLastSibling();
		Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.SELECT_QUEST;
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
	}

	// クエストの経験値だよ
	public void SetSelectExpQuest()
	{
		// Uses the same mode as SetSelectQuest but also resets StepType to AREA.
		GameObject newQuest = GameObject.Instantiate( Singleton<SoloObject>.Instance.SelectExpQuestPre );
		newQuest.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newQuest );
		newQuest.transform.SetAsLastSibling();
		Singleton<Solo.SoloData>.Instance.StepType = SoloData.STEP_TYPE.AREA;
		Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.SELECT_QUEST;
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
	}

	// クエスト詳細だよ
	public void CreateDetailQuest()
	{
		// DestroyUI runs first, removing any CurrentUI. The back button is turned on only for the
		// list variant, and mode records which variant is shown.
		DestroyUI();
		GameObject newQuest = GameObject.Instantiate( Singleton<SoloObject>.Instance.QuestPopupPre );
		newQuest.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newQuest );
		newQuest.transform.SetAsLastSibling();
		if( Singleton<Solo.SoloData>.Instance.isList )
		{
			Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
			Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.DETAIL_QUEST_LIST;
		}
		else
		{
			Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.DETAIL_QUEST;
		}
	}

	// 準備画面だよ
	public void SetPreparationQuest()
	{
		// Calls SetEneble(false) on the back button before building, then disables both cameras;
		// this class never re-enables them.
		Singleton<BackButtonManager>.Instance.SetEneble( false );
		GameObject newQuest = GameObject.Instantiate( Singleton<SoloObject>.Instance.PreparationQuestPre );
		newQuest.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newQuest );
		newQuest.transform.SetAsLastSibling();
		if( Singleton<Solo.SoloData>.Instance.isList )
		{
			Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.PREPARATION_QUEST_ISLIST;
		}
		else
		{
			Singleton<Solo.SoloData>.Instance.mode = SoloData.MODE.PREPARATION_QUEST;
		}
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
		Singleton<Solo.SoloData>.Instance.BgCamera.enabled = false;
		Singleton<Solo.SoloData>.Instance.PlayerCamera.enabled = false;
	}

	// バトル準備画面だよ
	public void CreateBattleStepPopup()
	{
		// Init runs only after the popup is parented and sized; StepType becomes BATTLE.
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
		Singleton<BackButtonManager>.Instance.SetEneble( false );
		GameObject stepDetailPopUp = GameObject.Instantiate( Singleton<SoloObject>.Instance.PreparationBattleStepPre );
		stepDetailPopUp.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( stepDetailPopUp );
		Singleton<Solo.SoloData>.Instance.StepType = SoloData.STEP_TYPE.BATTLE;
		stepDetailPopUp.GetComponent<SoloBattleDetailController>().Init();
	}

	// バトル準備画面（叩いても閉じない奴）だよ
	public void CreateBattleStep()
	{
		// Same prefab as SetPreparationQuest, stretched by hand, without setting mode or calling
		// SetEneble.
		GameObject newQuest = GameObject.Instantiate( Singleton<SoloObject>.Instance.PreparationQuestPre );
		newQuest.transform.SetParent( Singleton<SoloObject>.Instance.Root.transform );
		RectTransform rect = newQuest.GetComponent<RectTransform>();
		rect.localPosition = Vector3.zero;
		rect.localScale = Vector3.one;
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		newQuest.transform.SetAsLastSibling();
		Singleton<BackButtonManager>.Instance.UIBackButtonOnOff( true );
		Singleton<Solo.SoloData>.Instance.BgCamera.enabled = false;
		Singleton<Solo.SoloData>.Instance.PlayerCamera.enabled = false;
	}

	/// <summary>
	/// Moves the loading indicator onto PlayerUnit and restores the four copies' offsets; empty
	/// slots are skipped.
	/// </summary>
	public void SetPlayerShadow()
	{
		if( Singleton<SoloObject>.Instance.UnitLoadObj != null )
		{
			Singleton<SoloObject>.Instance.UnitLoadObj.transform.position = Singleton<SoloObject>.Instance.PlayerUnit.transform.position;
		}
		for( int i = 0; i < 4; ++i )
		{
			if( Singleton<SoloObject>.Instance.UnitShadows[i] == null || Singleton<SoloObject>.Instance.PlayerUnit == null )
			{
				continue;
			}
			if( i == 0 )
			{
				Singleton<SoloObject>.Instance.UnitShadows[i].transform.localPosition = new Vector3( 0.04f, 0, 1 );
			}
			else if( i == 1 )
			{
				Singleton<SoloObject>.Instance.UnitShadows[i].transform.localPosition = new Vector3( -0.04f, 0, 1 );
			}
			else if( i == 2 )
			{
				Singleton<SoloObject>.Instance.UnitShadows[i].transform.localPosition = new Vector3( 0, 0.04f, 1 );
			}
			else if( i == 3 )
			{
				Singleton<SoloObject>.Instance.UnitShadows[i].transform.localPosition = new Vector3( 0, -0.04f, 1 );
			}
		}
	}
		
	// 唯の当たり判定
	public GameObject InstanceMapCollider( Transform parent, Vector2 sizeDelta )
	{
		// A new GameObject starts with a plain Transform, so the RectTransform is added and
		// replaces it.
		GameObject Obj = new GameObject();
		RectTransform re = Obj.GetComponent<RectTransform>();
		if( re == null )
		{
			re = Obj.AddComponent<RectTransform>();
		}
		Obj.transform.SetParent( parent );
		// First sibling, so it draws beneath its siblings.
		Obj.transform.SetAsFirstSibling();
		Obj.AddComponent<Image>().color = new Color( 0, 0, 0, 1 );
		Singleton<GameUIManager>.Instance.InitRectTransform( Obj );
		// Set after InitRectTransform so the given size is the one that remains.
		re.sizeDelta = sizeDelta;
		return Obj;
	}

	// ラインオブジェ
	public GameObject InstanceLineObjects()
	{
		// Returned without a parent; the caller places it.
		return GameObject.Instantiate( Singleton<SoloObject>.Instance.LineObjectsPre );
	}

	// チュートリアルコンバス
	public GameObject InstanceTutorialCanvas()
	{
		return GameObject.Instantiate( Singleton<SoloObject>.Instance.TutorialCanvasPre );
	}

	// チュートリアルカーソル
	public GameObject InstanceTutorialCursol( int id )
	{
		// The id drives the arrow animation; NextIcon passes 2.
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.TutorialNextPre );
		newObj.GetComponent<Animator>().SetInteger( "TutorialArrowFlag", id );
		return newObj;
	}

	// チュートリアルクエストコンバス
	public GameObject InstanceTutoQuestCanvas()
	{
		return GameObject.Instantiate( Singleton<SoloObject>.Instance.TutorialQuestCanvasPre );
	}

	// チュートリアルバック
	public GameObject InstanceTutoBackGround()
	{
		// Unlike the Solo screens, tutorial layers go under GameUIManager.Canvas rather than
		// SoloObject.Root.
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.TutorialBackGround );
		newObj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		return newObj;
	}

	// チュートリアルガイド
	public GameObject InstanceTutorialGuide()
	{
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.TutorialGuidePopupPre );
		newObj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		// Kept in SoloObject so other code can reach the open guide.
		Singleton<SoloObject>.Instance.TutorialGuide = newObj;
		return newObj;
	}

	/// <summary>
	/// ドロップポップアップ for item type 3, 4
	/// </summary>
	/// <param name="id">Identifier.</param>
	public GameObject InstanceDropDetailPopup( int type, int id )
	{
		// Other types return null without sound or changes to any state.
		if( type != 3 && type != 4 )
		{
			return null;
		}
		Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL] );
		// Any earlier popup is destroyed so DropDetailPopup holds at most one; type 3 opens the
		// rune popup and type 4 the accessory popup.
		if( Singleton<SoloObject>.Instance.DropDetailPopup != null )
		{
			DestroyDropDetailPopup();
		}
		var newObj = type == 3 ?
						Singleton<SoloObject>.Instance.RunePopupPre.OpenRunePopup( Singleton<GameUIManager>.Instance.Canvas.transform, id ) :
						Singleton<SoloObject>.Instance.AccePopupPre.OpenAccePop( Singleton<GameUIManager>.Instance.Canvas.transform, id );

		Singleton<SoloObject>.Instance.DropDetailPopup = newObj;
		return newObj;
	}

	// アイコン
	public GameObject InstanceNewIcon( Transform parent )
	{
		// Icon helpers from here on share one pattern: instantiate, parent, fit with
		// InitRectTransform, return.
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.NewStoryPre );
		newObj.transform.SetParent( parent );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		return newObj;
	}

	// 完了アイコン
	public GameObject InstanceComplete( Transform parent )
	{
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.CompletePre );
		newObj.transform.SetParent( parent );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		return newObj;
	}

	// 出現モンスターアイコン
	public GameObject InstanceRareMonster( Transform parent )
	{
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.RareMonsterBalloonPre );
		newObj.transform.SetParent( parent );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		return newObj;
	}

	// 人物ADV
	public GameObject InstanceEventAdvName( int id, string name, Transform tr )
	{
		GameObject Obj = GameObject.Instantiate( Singleton<SoloObject>.Instance.EventAdvNameBasePre );
		Obj.transform.SetParent( tr );
		Singleton<GameUIManager>.Instance.InitRectTransform( Obj );
		// Example: id 7 names the object "adv7" before Init receives the id and display name.
		Obj.name = "adv" + id.ToString();
		SoloEventAdvController com = Obj.GetComponent<SoloEventAdvController>();
		com.Init( id, name );
		return Obj;
	}

	// ストーリーシークエンス終了ポップアップ
	public void MakeEventEndPopup( Action action )
	{
		// Loads "Popup01Medium" from Resources. The popup closes by its positive button or by the
		// back button; both disable the back button, wait for PopupFlag to go false, re-enable it,
		// run action if given and destroy the popup.
		GameObject pop = (GameObject)GameObject.Instantiate( Resources.Load( "Popup01Medium" ) );
		RectTransform re = pop.GetComponent<RectTransform>();
		re.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( pop );
		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "イベントが終了しました。";

		// First makes the button fire once; TakeUntilDestroy and AddTo end the subscription when
		// this instance or the popup is destroyed.
		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy( this )
			.Subscribe( _ =>
		{
			// Drops the back-button event registered below, which must still be the last one set.
			BackButtonManager.Instance.DeleteLastEvent();
			BackButtonManager.Instance.SetEneble( false );
			com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
			{
				BackButtonManager.Instance.SetEneble( true );
				if( action != null )
				{
					action();
				}
				MonoBehaviourCustom.Destroy( pop );
			} );
		} )
			.AddTo( pop );
		// Registered after the button subscription; this is the event DeleteLastEvent removes when
		// the button is used.
		Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
		{
			BackButtonManager.Instance.SetEneble( false );
			com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
			{
				BackButtonManager.Instance.SetEneble( true );
				if( action != null )
				{
					action();
				}
				MonoBehaviourCustom.Destroy( pop );
			} );
		}, SE_NAME.OK_SMALL );
	}
	/// <summary>
	/// Same flow as MakeEventEndPopup with a different message.
	/// </summary>
	public void MakeExpEndPopup( Action action )
	{
		GameObject pop = (GameObject)GameObject.Instantiate( Resources.Load( "Popup01Medium" ) );
		RectTransform re = pop.GetComponent<RectTransform>();
		re.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( pop );
		PopupObjects com = pop.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		com.detailText.text = "このクエストは終了しています。";

		com.positiveBtn.OnClickAsObservable()
			.First()
			.TakeUntilDestroy( this )
			.Subscribe( _ =>
		{
			BackButtonManager.Instance.DeleteLastEvent();
			BackButtonManager.Instance.SetEneble( false );
			com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
			{
				BackButtonManager.Instance.SetEneble( true );
				if( action != null )
				{
					action();
				}
				MonoBehaviourCustom.Destroy( pop );
			} );
		} )
			.AddTo( pop );
		Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
		{
			BackButtonManager.Instance.SetEneble( false );
			com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
			{
				BackButtonManager.Instance.SetEneble( true );
				if( action != null )
				{
					action();
				}
				MonoBehaviourCustom.Destroy( pop );
			} );
		}, SE_NAME.OK_SMALL );
	}

	public GameObject InstanceSoloExpPopup()
	{
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.AddItemSelectPopupV2Pre );
		newObj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		PopupItemListSelectController cont = newObj.GetComponent<PopupItemListSelectController>();
		// Marks the list for solo experience use and passes ctrlWorld's cancel handler as its end
		// action.
		cont.isSoloExp = true;
		cont.EndAction = Singleton<Solo.SoloData>.Instance.ctrlWorld.SetSoloExpCancelAction;
		return newObj;
	}

	// ヒントポップアップ
	public GameObject InstanceHintPopup()
	{
		GameObject newObj = GameObject.Instantiate( Singleton<SoloObject>.Instance.HintPopupPre );
		newObj.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
		Singleton<GameUIManager>.Instance.InitRectTransform( newObj );
		return newObj;
	}

	// 現在表示しているポップアップを削除
	public void DestroyCurrentPopup()
	{
		// Clears the reference so later code sees no popup open.
		MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.CurrentPopUp );
		Singleton<SoloObject>.Instance.CurrentPopUp = null;
	}

	// UIを削除
	public void DestroyUI()
	{
		// Does nothing when no UI is tracked.
		if( Singleton<SoloObject>.Instance.CurrentUI != null )
		{
			MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.CurrentUI );
			Singleton<SoloObject>.Instance.CurrentUI = null;
		}
	}


	/// <summary>
	/// UIアニメーション終わってから呼ぶ
	/// </summary>
	/// <param name="animName">アニメーションの変数名</param>
	/// <param name="flg">フラグ</param>
	public void WaitBooleanEndEvent( string animName, bool flg, Animator anim, UnityAction addEvent = null )
	{
		// The listener is queued before the coroutine starts, so it is in EndEvent when the delay
		// ends.
		if( addEvent != null )
		{
			EndEvent.AddListener( addEvent );
		}

		StartCoroutine( _WaitBooleanEndEent( animName, flg, anim ) );
	}
	IEnumerator _WaitBooleanEndEent( string animName, bool flg, Animator anim )
	{
		// The bool is set at once; listeners then run after a fixed half second, not on a signal
		// from the animator.
		anim.SetBool( animName, flg );
		yield return new WaitForSeconds( 0.5f );

		// Clearing after invoking makes each queued listener run once.
		EndEvent.Invoke();
		EndEvent.RemoveAllListeners();
	}

	public void DestroyDropDetailPopup()
	{
		if( Singleton<SoloObject>.Instance.DropDetailPopup != null )
		{
			MonoBehaviourCustom.Destroy( Singleton<SoloObject>.Instance.DropDetailPopup );
		}
		// Cleared even when already null, so the reference never outlives the popup.
		Singleton<SoloObject>.Instance.DropDetailPopup = null;
	}

	/// <summary>
	/// Frees the unit and shadow materials this instance cloned before base teardown runs.
	/// </summary>
	protected override void OnDestroy()
	{
		if( PlayerMat != null )
		{
			GameObject.DestroyImmediate( PlayerMat );
			PlayerMat = null;
		}
		if( PlayerShadowMat != null )
		{
			GameObject.DestroyImmediate( PlayerShadowMat );
			PlayerShadowMat = null;
		}
		base.OnDestroy();
	}
}
