/*
 * Runs the unit top screen. Init scans the front focus UI by GameObject name, stores what it finds
 * on the UnitV2Object singleton and subscribes each button's clicks to a handler, so Init must run
 * before any handler reads those fields. Most handlers open a sub-screen with one coroutine
 * pattern: block input, show the cover background, wait half of AnimationTime, build the screen,
 * wait the other half, tear down the unit models, then unblock. Each sub-screen's EndAction starts
 * a matching End coroutine that plays the reverse and rebuilds the unit change view.
 * BackButtonCoroutine is shared by the submenu switches, and LoadingCount with LoadCompCount gate
 * the skill upgrade screen until its voice loads finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UniRx;
using Battle;
using UnitV2;
using ExtentionType = UnitV2Controller.ExtensionsType;

/// <summary>
/// Scene-wide controller reached through Singleton&lt;UnitV2Controller&gt;.Instance, so its
/// handlers and callbacks run as coroutines on this component.
/// </summary>
public class UnitV2Controller : Singleton<UnitV2Controller>
{
	/// <summary>
	/// Length in seconds of one screen transition. Opening coroutines wait half of it twice (0.15s,
	/// then 0.15s with the default), while closing coroutines wait the full 0.3s once.
	/// </summary>
	private float AnimationTime = 0.3f;
	
	/// <summary>
	/// Set by TutorialSkillUpGrade and read once by SetUnitLisSkillUpGradet, which copies it into
	/// the unit list and resets it to false, so each tutorial request affects only one list
	/// opening.
	/// </summary>
	private bool isTutorial = false;
	/// <summary>
	/// Holds the skill upgrade canvas that SetSkillUpGrade instantiates from SkillUpGradeCanvasPre.
	/// </summary>
	private GameObject skillUpCanvas;
	/// <summary>
	/// Prefab for the skill upgrade canvas; it must be assigned before SetSkillUpGrade gets past
	/// its loading wait, because Instantiate is called on it there.
	/// </summary>
	public GameObject SkillUpGradeCanvasPre;

	/// <summary>
	/// The submenu switch that is running now. It is non-null from the moment a switch starts until
	/// ButtonMenuCoroutine clears it at the end, and the three submenu back buttons filter on it
	/// being null so clicks made during a switch are dropped.
	/// </summary>
	private IEnumerator BackButtonCoroutine = null;
	
	/// <summary>
	/// Count of voice loads started by LoadUnitVoice. SetSkillUpGrade resets it and polls until
	/// LoadCompCount reaches the same value.
	/// </summary>
	private int LoadingCount = 0;
	/// <summary>
	/// Count of voice load callbacks that have run; with two loads started, SetSkillUpGrade waits
	/// until this reaches 2.
	/// </summary>
	private int LoadCompCount = 0;

	/// <summary>
	/// Walks every transform under UnitFocusFront, stores the components it needs on UnitV2Object
	/// and wires click handlers. Names are compared exactly, so renaming an object in the prefab
	/// silently leaves its field unset and its button unwired.
	/// </summary>
	public void Init(){
		// Passing true includes inactive children, so buttons inside hidden submenus such as
		// ItemMenu and WeponMenu are found too. The result also contains the UnitFocusFront
		// transform itself.
		Transform[] objs = Singleton<UnitV2Object>.Instance.UnitFocusFront.GetComponentsInChildren<Transform>(true);
		foreach(Transform obj in objs){
			// Matches the object Unity names after an instantiated copy of a prefab called
			// UnitFocusFront. Its Animator receives the SceneAnimFlag and SubMenuFlag parameters
			// used throughout this class.
			if(obj.name == "UnitFocusFront(Clone)"){
				Singleton<UnitV2Object>.Instance.UnitFrontAnim = obj.GetComponent<Animator>();
			}else if(obj.name == "NameText01"){
				Singleton<UnitV2Object>.Instance.NameText01 = obj.GetComponent<Text>();
			}else if(obj.name == "NameText02"){
				Singleton<UnitV2Object>.Instance.NameText02 = obj.GetComponent<Text>();
			}else if(obj.name == "LvUpBtn"){
				Singleton<UnitV2Object>.Instance.LvUpBtn = obj.GetComponent<Button>();
				// Every button uses the same stream shape. Where drops a click made while two or
				// more touches are down or while Escape is held, First takes one accepted click
				// and completes, and Repeat subscribes again so the button keeps responding after
				// each click.
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.LvUpBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetUnitLvUp returns at once when no unit is focused, so a click with an
						// empty slot does nothing.
						SetUnitLvUp();
					});
			}else if(obj.name == "LvMaxObject"){
				Singleton<UnitV2Object>.Instance.LvMaxObj = obj.gameObject;
			}else if(obj.name == "AwakeMaxObject"){
				Singleton<UnitV2Object>.Instance.AwakeMaxObj = obj.gameObject;
			}else if(obj.name == "LockAwakeObject"){
				Singleton<UnitV2Object>.Instance.LockAwakeObj = obj.gameObject;
			}
			else if(obj.name == "LimitOverBtn"){
				// The limit break button is stored twice: as a Button for interactivity and as a
				// GameObject for showing or hiding it.
				Singleton<UnitV2Object>.Instance.LimitOverBtn = obj.GetComponent<Button>();
				Singleton<UnitV2Object>.Instance.LimitOverObj = obj.gameObject;
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.LimitOverBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetUnitOverLimit also ignores the click when UnitData is null.
						SetUnitOverLimit();
					});
			}else if(obj.name == "EquipBtn"){
				Singleton<UnitV2Object>.Instance.EquipBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.EquipBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetUnitEquip opens the equipment canvas for the focused unit and hides
						// the front UI while it is open.
						SetUnitEquip();
					});
			}else if(obj.name == "SkillBtn"){
				Singleton<UnitV2Object>.Instance.SkillBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.SkillBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetSkillUpGrade is an iterator, so it has to be passed to
						// StartCoroutine; calling it directly would only create the enumerator and
						// run none of its body.
						StartCoroutine(SetSkillUpGrade());
					});
			}else if(obj.name == "AwakeBtn"){
				Singleton<UnitV2Object>.Instance.AwakeBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.AwakeBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						SetUnitAwake();
					});
			}else if(obj.name == "JobIcon"){
				// The asset loader is attached at runtime next to the RawImage that shows the job
				// icon.
				Singleton<UnitV2Object>.Instance.LoadController = obj.gameObject.AddComponent<UIAssetLoadController>();
				Singleton<UnitV2Object>.Instance.JobIcon = obj.GetComponent<RawImage>();
			}else if(obj.name == "CompleteObject"){
				// Completion marker object shown by other code when skills are complete; Init only
				// stores the reference.
				Singleton<UnitV2Object>.Instance.SkillCompleteObj = obj.gameObject;
			}else if(obj.name == "LeaderBtn"){
				Singleton<UnitV2Object>.Instance.LeaderBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.LeaderBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetLeaderIcon makes the focused unit the leader of the current party
						// clone.
						SetLeaderIcon();
					});
			}else if(obj.name == "UnitChangeBtn"){
				Singleton<UnitV2Object>.Instance.UnitChangeBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.UnitChangeBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Started by name, which works only for coroutine methods on this
						// component and is not checked by the compiler, so the string must match
						// the method name exactly.
						StartCoroutine("SetUnitChange");
					});
			}else if(obj.name == "UnitDetailBtn"){
				Singleton<UnitV2Object>.Instance.UnitDetailBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.UnitDetailBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						SetUnitDetail();
					});
			}else if(obj.name == "Balloon"){
				// Balloon and ValueText are stored for other controllers that read them from
				// UnitV2Object; Init gives them no behaviour.
				Singleton<UnitV2Object>.Instance.Balloon = obj.gameObject;
			}else if(obj.name == "ValueText"){
				Singleton<UnitV2Object>.Instance.ValueText = obj.GetComponent<Text>();
			}else if(obj.name == "TopMenuBtn"){
				// The four menu roots are swapped in and out by ButtonMenuCoroutine; only one of
				// them is expected to be active at a time.
				Singleton<UnitV2Object>.Instance.TopMenu = obj.gameObject;
			}else if(obj.name == "ItemMenuBtn"){
				Singleton<UnitV2Object>.Instance.ItemMenu = obj.gameObject;
			}else if(obj.name == "WeponMenuBtn"){
				Singleton<UnitV2Object>.Instance.WeponMenu = obj.gameObject;
			}else if(obj.name == "ArtifactBtn"){
				Singleton<UnitV2Object>.Instance.ArtifactMenu = obj.gameObject;
			}else if(obj.name == "TrainingBtn"){
				Singleton<UnitV2Object>.Instance.TrainingBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.TrainingBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetTraining only opens a confirmation popup; the scene change happens
						// after the user confirms.
						SetTraining();
					});
			}else if(obj.name == "InventoryBtn"){
				Singleton<UnitV2Object>.Instance.InventoryBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.InventoryBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Stops any switch still in progress so two switches do not toggle the
						// same menus in an interleaved order.
						if(BackButtonCoroutine != null){
							StopCoroutine(BackButtonCoroutine);
						}
						// Switches TopMenu off and ItemMenu on after the SubMenuFlag trigger and a
						// 0.15s wait.
						BackButtonCoroutine = ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.TopMenu,Singleton<UnitV2Object>.Instance.ItemMenu);
						StartCoroutine(BackButtonCoroutine);
						// Registers a back key handler that plays the reverse switch from ItemMenu
						// to TopMenu. It repeats the same stop-then-start sequence and leaves the
						// third argument null.
						Singleton<BackButtonManager>.Instance.SetEvent(this,()=>
						                                               {
							if(BackButtonCoroutine != null){
								StopCoroutine(BackButtonCoroutine);
							}

							BackButtonCoroutine =ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.ItemMenu,Singleton<UnitV2Object>.Instance.TopMenu);
							StartCoroutine(BackButtonCoroutine);
						}, null);
					});
			}else if(obj.name == "AcceGradeUpBtn"){
				Singleton<UnitV2Object>.Instance.AcceGradeUpBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.AcceGradeUpBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						if(BackButtonCoroutine != null){
							StopCoroutine(BackButtonCoroutine);
						}
						// Same pattern as the inventory button, here switching between TopMenu and
						// ArtifactMenu.
						BackButtonCoroutine = ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.TopMenu,Singleton<UnitV2Object>.Instance.ArtifactMenu);
						StartCoroutine(BackButtonCoroutine);
						Singleton<BackButtonManager>.Instance.SetEvent(this,()=>
						                                               {
							if(BackButtonCoroutine != null){
								StopCoroutine(BackButtonCoroutine);
							}
							BackButtonCoroutine = ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.ArtifactMenu,Singleton<UnitV2Object>.Instance.TopMenu);
							StartCoroutine(BackButtonCoroutine);
						}, null);
					});
			}else if(obj.name == "WeponGradeUpBtn"){
				Singleton<UnitV2Object>.Instance.WeponGradeUpBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.WeponGradeUpBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						if(BackButtonCoroutine != null){
							StopCoroutine(BackButtonCoroutine);
						}
						// Same pattern again, switching between TopMenu and WeponMenu.
						BackButtonCoroutine = ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.TopMenu,Singleton<UnitV2Object>.Instance.WeponMenu);
						StartCoroutine(BackButtonCoroutine);
						Singleton<BackButtonManager>.Instance.SetEvent(this,()=>
						                                               {
							if(BackButtonCoroutine != null){
								StopCoroutine(BackButtonCoroutine);
							}

							BackButtonCoroutine =ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.WeponMenu,Singleton<UnitV2Object>.Instance.TopMenu);
							StartCoroutine(BackButtonCoroutine);
						}, null);
					});
			}else if(obj.name == "MagiaBtn"){
				Singleton<UnitV2Object>.Instance.MagiaBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.MagiaBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetRuneList opens the rune list over the unit screen and registers
						// UnitRuneListEndAction as the back key handler.
						StartCoroutine("SetRuneList");
					});
			}else if(obj.name == "AwakeItemBtn"){
				Singleton<UnitV2Object>.Instance.AwakeItemBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.AwakeItemBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetAwakeItemList creates its popup synchronously even though it is
						// started as a coroutine.
						StartCoroutine("SetAwakeItemList");
					});
			}else if(obj.name == "ItemBtn"){
				Singleton<UnitV2Object>.Instance.ItemBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.ItemBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// SetItemList only instantiates the item list popup under the UI canvas.
						SetItemList();
					});
			}else if(obj.name == "ItemBackBtn"){
				Singleton<UnitV2Object>.Instance.ItemBackBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.ItemBackBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && BackButtonCoroutine == null
								)
							)
						),
					_ =>
					{
						// Removes the most recently registered back event, which is expected to be
						// the handler added when this submenu opened, so the back key does not
						// replay the switch later.
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						if(BackButtonCoroutine != null){
							StopCoroutine(BackButtonCoroutine);
						}
						// Returns from ItemMenu to TopMenu; the null check above cannot pass here
						// because of the filter, but stopping keeps the sequence the same as the
						// opening handlers.
						BackButtonCoroutine =  ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.ItemMenu,Singleton<UnitV2Object>.Instance.TopMenu);
						StartCoroutine(BackButtonCoroutine);
					});
			}
			else if(obj.name == "WeponPowerUpBtn"){
				Singleton<UnitV2Object>.Instance.WeponPowerUpBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.WeponPowerUpBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Opens the weapon strengthening screen through the shared opening
						// pattern.
						StartCoroutine("SetUnitWeaponStrength");
					});
			}else if(obj.name == "WeponExchangeBtn"){
				Singleton<UnitV2Object>.Instance.WeponExchangeBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.WeponExchangeBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Opens the weapon exchange screen through the shared opening pattern.
						StartCoroutine("SetUnitWeaponExchange");
					});
			}
			else if(obj.name == "WeponSellBtn"){
				Singleton<UnitV2Object>.Instance.WeponSellBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.WeponSellBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Opens the weapon sell screen; its EndAction later starts
						// UnitSellWeaponAnimation.
						StartCoroutine("SetWeaponSell");
					});
			}
			else if(obj.name == "WeponExtensionBtn"){
				Singleton<UnitV2Object>.Instance.WeponExtensionBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.WeponExtensionBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Compares the user's current weapon capacity with the server maximum. At
						// or above the maximum only an informational popup is shown; for example,
						// with weapon_max 500 and a maximum of 500, the max popup appears instead
						// of the extension popup.
						if(   GameDataManager.Instance.userData.weapon_max 
						   >= Config.Instance.serverConfig.weaponExtensionMaxNum){
							InstanceMaxWarehousePopup(UnitV2Controller.ExtensionsType.Weapon);
						}else{
							Singleton<UnitV2Instance>.Instance.InstanceExtensionPopup(ExtentionType.Weapon);
						}
					});

				// When the server disables weapon extension the button is hidden, but its click
				// subscription above has already been created.
				if(!Config.Instance.serverConfig.isWeaponExtensionFlag){
					Singleton<UnitV2Object>.Instance.WeponExtensionBtn.gameObject.SetActive(false);
				}
			}
			else if(obj.name == "WeponBackBtn"){
				Singleton<UnitV2Object>.Instance.WeponBackBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.WeponBackBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && BackButtonCoroutine == null
								)
							)
						),
					_ =>
					{
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						if(BackButtonCoroutine != null){
							StopCoroutine(BackButtonCoroutine);
						}
						// Returns from WeponMenu to TopMenu with the same stop-then-start handling
						// as the item back button.
						BackButtonCoroutine =  ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.WeponMenu,Singleton<UnitV2Object>.Instance.TopMenu);
						StartCoroutine(BackButtonCoroutine);
					});
			}
			else if(obj.name == "ArtifactPowerUpBtn"){
				Singleton<UnitV2Object>.Instance.ArtifactPowerUpBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.ArtifactPowerUpBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// The one-argument StartCoroutine overload passes false as isSell, so the
						// accessory list opens in its non-sell mode.
						StartCoroutine("SetAccessoryList",false);
					});
			}else if(obj.name == "ArtifactSellBtn"){
				Singleton<UnitV2Object>.Instance.ArtifactSellBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.ArtifactSellBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Same coroutine with isSell true, opening the accessory list in sell
						// mode.
						StartCoroutine("SetAccessoryList",true);
					});
			}else if(obj.name == "ArtifactExtensionBtn"){
				Singleton<UnitV2Object>.Instance.ArtifactExtensionBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.ArtifactExtensionBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
								)
							)
						),
					_ =>
					{
						// Same capacity check as the weapon extension, using ArtifactMax against
						// the server's artifact maximum.
						if(   GameDataManager.Instance.userData.ArtifactMax 
						   >= Config.Instance.serverConfig.artifactExtensionMaxNum){
							InstanceMaxWarehousePopup(UnitV2Controller.ExtensionsType.Artifact);
						}else{
							Singleton<UnitV2Instance>.Instance.InstanceExtensionPopup(ExtentionType.Artifact);
						}
					});


				// Hidden when the server flag for artifact extension is off; the subscription
				// still exists.
				if(!Config.Instance.serverConfig.isArtifactExtensionFlag){
					Singleton<UnitV2Object>.Instance.ArtifactExtensionBtn.gameObject.SetActive(false);
				}
			}
			else if(obj.name == "ArtifactBackBtn"){
				Singleton<UnitV2Object>.Instance.ArtifactBackBtn = obj.GetComponent<Button>();
				ObservableExtensions.Subscribe(
					Observable.Repeat(
						Observable.First(
							Observable.Where(
								Singleton<UnitV2Object>.Instance.ArtifactBackBtn.OnClickAsObservable() ,
								_ =>
								Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape) && BackButtonCoroutine == null
								)
							)
						),
					_ =>
					{
						Singleton<BackButtonManager>.Instance.DeleteLastEvent();
						if(BackButtonCoroutine != null){
							StopCoroutine(BackButtonCoroutine);
						}
						// Returns from ArtifactMenu to TopMenu with the same stop-then-start
						// handling as the other back buttons.
						BackButtonCoroutine =  ButtonMenuCoroutine(Singleton<UnitV2Object>.Instance.ArtifactMenu,Singleton<UnitV2Object>.Instance.TopMenu);
						StartCoroutine(BackButtonCoroutine);
					});
			}
		}
	}

	/// <summary>
	/// Tutorial entry that opens the unit list in level-up mode by starting SetUnitListLvUp by
	/// name.
	/// </summary>
	public void TutorialLvUp(){
		StartCoroutine("SetUnitListLvUp");
	}

	/// <summary>
	/// Tutorial entry for skill upgrade. It resets the list sorting to level and clears the element
	/// and job priorities, then disables the footer, the global buttons and the UI back button
	/// before opening the list.
	/// </summary>
	public void TutorialSkillUpGrade(){
		UnitSortV2.SaveSortDefaultType (UnitSortV2.SortType.LEVEL);
		UnitSortV2.DeletePriorityElement ();
		UnitSortV2.DeletePriorityJob ();

		// Must be set before the coroutine below runs, because SetUnitLisSkillUpGradet reads and
		// then clears it.
		this.isTutorial = true;
		SingletonMonoBehaviour<FooderController>.Instance.DisableButtons();
		GameDataManager.Instance.userData.SetTutorialGlobalButton(false);
		SingletonMonoBehaviour<GlobalMenuController>.Instance.uiBackButton.interactable = false;
		// The string must keep the method's exact spelling, since StartCoroutine by name finds the
		// method only by that string.
		StartCoroutine("SetUnitLisSkillUpGradet");
	}

	/// <summary>
	/// Moves from the unit top to the unit list so the focused unit can be swapped. It does nothing
	/// when no unit is focused and otherwise follows the shared half-wait, build, half-wait,
	/// teardown sequence.
	/// </summary>
	private IEnumerator SetUnitChange(){
		if(UnitMainV2Data.Instance.UnitData == null){
			yield break;
		}

		// The back button is disabled and a full-screen collider is added so no input reaches
		// either screen during the transition; both are undone at the end.
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitChangeV2Instance>.Instance.InstanceUnitCollider ();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		// The cover uses the same background sprite as the unit screen, so the swap behind it is
		// hidden.
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();

		if(UnitMainV2Data.Instance.isSoloMulti){
			// In solo/multi mode the fever time info is removed before the list appears.
			Singleton<UnitMainV2Instance>.Instance.DestroyFeverTimeInfo();
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);

		// Built after the first half wait, while the cover animation is already running.
		Singleton<UnitMainV2Instance>.Instance.CreateUnitList();

		UnitListDataV2.Instance.QuestComprehensionData = null;

		// The request covers every user unit together with the clone of the current party, and
		// CloneData is indexed by CurrentPartyNum.
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(GameDataManager.Instance.userUnitData.Data,UnitMainV2Data.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum]);
		// Both callbacks close the list; removing a unit also clears isUnitInit before closing.
		request.ChangeCallback += (response) =>
		{
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		};

		request.RemoveCallback += (response) =>
		{
			UnitMainV2Data.Instance.isUnitInit = false;
			Singleton<UnitListControllerV2>.Instance.UnitListEndAction();
		};

		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
		Singleton<UnitListControllerV2>.Instance.SetUnitList(UnitMainV2Data.Instance.UnitData);
		// Here the list closes with its own UnitListEndAction, while the other list openers in
		// this class use this controller's UnitListEndAction.
		Singleton<UnitListControllerV2>.Instance.EndAction = Singleton<UnitListControllerV2>.Instance.UnitListEndAction;

		// FormationIndex is one-based: FocusUnitIndex 0 becomes 1, and 3 becomes 4.
		UnitListDataV2.Instance.FormationIndex = UnitMainV2Data.Instance.FocusUnitIndex + 1;
		UnitListDataV2.Instance.CurrentPartyData = UnitMainV2Data.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum];
		UnitListDataV2.Instance.CurrentUnitData = UnitMainV2Data.Instance.UnitData;
		Singleton<UnitListControllerV2>.Instance.SetPrivUnit();

		Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag",true);

		// The front UI and focus view animate out only in UNIT_SELECT mode.
		if(UnitChangeV2Data.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT){
				Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
				Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false); 
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);

		// After the second half wait the unit models and unit change view are destroyed, since the
		// list now covers the screen.
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();

		// Optional hook set elsewhere; it is invoked only when assigned.
		if(UnitMainV2Data.Instance.CloseSoloAction != null){
			UnitMainV2Data.Instance.CloseSoloAction();
		}

		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitChangeV2Instance>.Instance.DestroyUnitCollider ();
	}

	/// <summary>
	/// Opens the unit detail screen for the focused unit. Its close callback copies the detail's
	/// Data back into UnitData and refreshes the skills, buttons, party slot, models and skill
	/// tutorial check.
	/// </summary>
	private void SetUnitDetail(){
		if (UnitMainV2Data.Instance.UnitData == null) {
			return;		
		}
		
		Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
		Singleton<UnitMainV2Instance>.Instance.CreateUnitDetail();

		// The detail screen receives the UI camera plus the four unit model cameras at indices 0
		// to 3.
		UnitDetailDataV2.Instance.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
		for(int i=0;i<4;i++){
			UnitDetailDataV2.Instance.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
		}

		// The unit is looked up again by id in the user unit data, so the detail screen starts
		// from the stored record rather than from UnitMainV2Data's copy.
		Singleton<UnitDetailControllerV2>.Instance.Init(GameDataManager.Instance.userUnitData.GetData(UnitMainV2Data.Instance.UnitData.id),
		                                                () => 
		                                                {
			UnitMainV2Data.Instance.UnitData = UnitDetailDataV2.Instance.Data;
			Singleton<UnitChangeV2Data>.Instance.GetSkillData();
			Singleton<UnitChangeV2Data>.Instance.GetSkillMaxData(UnitMainV2Data.Instance.UnitData);
			Singleton<UnitMainV2Controller>.Instance.SetLvUpButtonState(UnitMainV2Data.Instance.UnitData);
			Singleton<UnitMainV2Controller>.Instance.SetAwakeLvState(UnitMainV2Data.Instance.UnitData);
			Singleton<UnitMainV2Controller>.Instance.SetSkillBallon(UnitMainV2Data.Instance.UnitData);			
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", true);
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", true); 
			Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().Unit[UnitMainV2Data.Instance.FocusUnitIndex].UpdateUnitStatus();
			for(int i=0;i<4;i++){
				// Slots without a model are skipped; each remaining model is reset so it reflects
				// the updated unit data.
				if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel == null){
					continue;
				}				
				Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().ResetUnitModel();
			}
			// Rechecks whether the skill upgrade tutorial should start now that the unit may have
			// changed.
			SetSkillUpGradeTutorial();
		}, null,null,null,null);

		UnitDetailDataV2.Instance.isSoloMulti = false;
		UnitDetailDataV2.Instance.isUnitTop = true;
	}

	/// <summary>
	/// Makes the focused unit the leader of the current party clone and updates every occupied
	/// slot's leader marker to match.
	/// </summary>
	private void SetLeaderIcon(){	
		if (UnitMainV2Data.Instance.UnitData == null) {
			return;		
		}

		// The existing leader circle is removed first so only the new leader shows one.
		Singleton<UnitChangeV2Instance>.Instance.DestroyLeaderCircle();
		UnitMainV2Data.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum].SetleaderIndex(UnitMainV2Data.Instance.UnitData.id);
		PartyViewControllerV2 pm = Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>();
		for(int i=0;i<4;i++){
			if(UnitChangeV2Data.Instance.UnitModels[i] == null){
				continue;
			}
			
			// Only the focused slot becomes leader, and the leader button is disabled because that
			// unit already leads; every other occupied slot has its leader flag and player icon
			// cleared.
			if(i == UnitMainV2Data.Instance.FocusUnitIndex){
				UnitChangeV2Data.Instance.UnitModels[i].isLeader = true;
				UnitChangeV2Data.Instance.UnitModels[i].SetLeaderIcon();
				Singleton<UnitV2Object>.Instance.LeaderBtn.interactable = false;
				pm.Unit[i].GetComponent<PartyUnitControllerV2>().SetPlayserIcon(true);
			}else{
				UnitChangeV2Data.Instance.UnitModels[i].isLeader = false;
				pm.Unit[i].GetComponent<PartyUnitControllerV2>().SetPlayserIcon(false);
			}
		}
	}

	/// <summary>
	/// Opens the equipment screen. IsTop is set before Init so Init already sees that it was opened
	/// from the unit top.
	/// </summary>
	public void SetUnitEquip(){
		if (UnitMainV2Data.Instance.UnitData == null) {
			return;		
		}
		
		Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
		GameObject combineCanvas = Singleton<UnitV2Instance>.Instance.InstanceUnitEquip();
		combineCanvas.GetComponent<EquipTopController>().IsTop = true;
		combineCanvas.GetComponent<EquipTopController>().Init(UnitMainV2Data.Instance.UnitData,null);
	}

	/// <summary>
	/// Opens the limit break screen. The type is set before Init so Init runs in UNIT_TOP mode.
	/// </summary>
	public void SetUnitOverLimit(){
		if (UnitMainV2Data.Instance.UnitData == null) {
			return;		
		}

		Singleton<UnitV2Instance>.Instance.InstanceUnitBreakLimit();
		Singleton<BreakLimitControllerV3>.Instance.Type = BreakLimitControllerV3.LimitBreakType.UNIT_TOP;
		Singleton<BreakLimitControllerV3>.Instance.Init(UnitMainV2Data.Instance.UnitData);
	}

	/// <summary>
	/// Opens the level-up screen for the focused unit. UnitData, the isUnitTop flag, EndAction and
	/// the camera list are all filled before Init, which runs last.
	/// </summary>
	public void SetUnitLvUp(){

		if (UnitMainV2Data.Instance.UnitData == null) {
			return;		
		}

		Singleton<UnitV2Instance>.Instance.InstanceTutorialLvUp();

		Singleton<UnitLvUpControllerV2>.Instance.isUnitTop = true;
		Singleton<UnitLvUpControllerV2>.Instance.UnitData = UnitMainV2Data.Instance.UnitData;
		// After level-up the skill data, level button, skill balloon, front animations and party
		// slot status are refreshed, and the skill tutorial is checked again.
		Singleton<UnitLvUpControllerV2>.Instance.EndAction =
			()=>
			{
				Singleton<UnitChangeV2Data>.Instance.GetSkillData();
				Singleton<UnitChangeV2Data>.Instance.GetSkillMaxData(UnitMainV2Data.Instance.UnitData);
				Singleton<UnitMainV2Controller>.Instance.SetLvUpButtonState(UnitMainV2Data.Instance.UnitData);
				Singleton<UnitMainV2Controller>.Instance.SetSkillBallon(UnitMainV2Data.Instance.UnitData);
				Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", true);
				Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", true); 
				Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().
					Unit[UnitMainV2Data.Instance.FocusUnitIndex].UpdateUnitStatus((UnitMainV2Data.Instance.UnitData));	
				SetSkillUpGradeTutorial();
			};
		// Same camera set as the detail screen: the UI camera followed by the four unit cameras.
		Singleton<UnitLvUpControllerV2>.Instance.CameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
		for(int i=0;i<4;i++){
			Singleton<UnitLvUpControllerV2>.Instance.CameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
		}
		Singleton<UnitLvUpControllerV2>.Instance.Init();
	}

	/// <summary>
	/// Loads the focused unit's voices behind a loading window, then builds the skill upgrade
	/// screen. Its EndAction refreshes the unit view and unloads the unit voice sheets.
	/// </summary>
	public IEnumerator SetSkillUpGrade(){

		if(UnitMainV2Data.Instance.UnitData == null){
			yield break;
		}

		// Both counters are reset so an earlier load cannot satisfy the wait below.
		LoadingCount = 0;
		LoadCompCount = 0;

		// isConnect stays true from here until the loads finish.
		GameDataManager.Instance.isConnect = true;
		
		GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Load);

		LoadUnitVoice();
		
		// Polls once per frame (yield return 0 waits a frame) until every started load has called
		// back. If a callback never runs, the loop keeps waiting and the loading window stays up.
		while(LoadCompCount != LoadingCount){
			yield return 0;
		}

		GameDataManager.Instance.isConnect = false;

		GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();

		Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);

		skillUpCanvas = GameObject.Instantiate(SkillUpGradeCanvasPre);

		// CtrlData fields are filled before GetSkillData, which reads the unit set here.
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.UnitData = UnitMainV2Data.Instance.UnitData;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isUnitTop = true;
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.isTutorial = UnitV2Data.Instance.isSkillUpGradeTutorial;

		Singleton<SkillUpGradeControllerV3>.Instance.CtrlData.GetSkillData();
		Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.OtherCameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
		for(int i=0;i<4;i++){
			Singleton<SkillUpGradeControllerV3>.Instance.CtrlObj.OtherCameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
		}

		Singleton<SkillUpGradeControllerV3>.Instance.EndAction = 
			() => {
			Singleton<UnitChangeV2Data>.Instance.GetSkillData();
			Singleton<UnitChangeV2Data>.Instance.GetSkillMaxData(UnitMainV2Data.Instance.UnitData);
			Singleton<UnitMainV2Controller>.Instance.SetSkillBallon(UnitMainV2Data.Instance.UnitData);
			Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().
				Unit[UnitMainV2Data.Instance.FocusUnitIndex].UpdateUnitStatus((UnitMainV2Data.Instance.UnitData));
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", true);

			// Voice sheets bound by LoadUnitVoice are released when the skill screen closes.
			Singleton<CriSoundLoader>.Instance.AllRemoveUnitVoiceSheet();
		};
		// The controller's Init is itself a coroutine and runs on this component.
		StartCoroutine(Singleton<SkillUpGradeControllerV3>.Instance.Init());
	}

	/// <summary>
	/// Shows a yes/no confirmation popup for training. Yes closes the popup and starts
	/// StartTraining, No just closes it, and the back key also closes it.
	/// </summary>
	private void SetTraining(){
		GameObject canvas = (GameObject)GameObject.Instantiate(Resources.Load("Popup02Medium"));
		canvas.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(canvas,Vector3.one);
		
		PopupObjects com = canvas.GetComponent<PopupObjects>();
		Button posBtn = com.positiveBtn;
		Button negBtn = com.negativeBtn;
		com.positiveText.text = "はい";
		com.negativeText.text = "いいえ";
		
		// First without Repeat accepts one click, since the popup is destroyed after either
		// answer.
		ObservableExtensions.Subscribe(
			Observable.First(
				Observable.Where(
					posBtn.OnClickAsObservable() ,
					_ =>
					Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
					)
				),
			_ =>
			{
				// Input through the back key is blocked while the close animation plays.
				Singleton<BackButtonManager>.Instance.SetEneble(false);

				// Once PopupFlag has finished turning false, training starts, the popup's back
				// event is removed and the canvas is destroyed.
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,() =>
				                                     {
					StartCoroutine("StartTraining");
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					MonoBehaviourCustom.Destroy(canvas);
				});
			});
		
		ObservableExtensions.Subscribe(
			Observable.First(
				Observable.Where(
					negBtn.OnClickAsObservable() ,
					_ =>
					Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
					)
				),
			_ =>
			{
				// On No, the back event is removed and the back button is re-enabled before the
				// canvas is destroyed.
				Singleton<BackButtonManager>.Instance.SetEneble(false);
				com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,() =>
				                                     {
					Singleton<BackButtonManager>.Instance.DeleteLastEvent();
					Singleton<BackButtonManager>.Instance.SetEneble(true);
					MonoBehaviourCustom.Destroy(canvas);
				});
			});

		// The back key handler closes the popup without calling DeleteLastEvent and re-enables the
		// back button; the fourth argument is an empty action.
		Singleton<BackButtonManager>.Instance.SetEvent(this,() =>
		                                               {
			Singleton<BackButtonManager>.Instance.SetEneble(false);
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,() =>
			                                  {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				MonoBehaviourCustom.Destroy(canvas);
			});
		}, () => {});
		
		// Title and body are set after the subscriptions, all in the same frame.
		com.titleText.text = "確認";
		com.detailText.text = "トレーニングを行いますか？";
	}

	/// <summary>
	/// Instantiates the item list popup under the main UI canvas and resets its RectTransform with
	/// scale one.
	/// </summary>
	private void SetItemList(){

		GameObject canvas = (GameObject)GameObject.Instantiate(Singleton<UnitV2Object>.Instance.ItemListPopupPre);
		canvas.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(canvas,Vector3.one);
	}

	/// <summary>
	/// Switches from one submenu root to another. SubMenuFlag is triggered, and after 0.15s the
	/// current object is hidden and the next one shown.
	/// </summary>
	private IEnumerator ButtonMenuCoroutine(GameObject CurrentObj,
	                                        GameObject NextObj){
		Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetTrigger("SubMenuFlag");
		yield return new WaitForSeconds(0.15f);
		CurrentObj.SetActive(false);
		NextObj.SetActive(true);

		// Clearing the field at the end is what lets the submenu back buttons accept clicks again;
		// when a switch is stopped early, the caller overwrites the field instead.
		BackButtonCoroutine = null;
	}

	/// <summary>
	/// Opens the weapon sell screen using the shared opening sequence: block input, cover, fade
	/// models, half wait, build, half wait, tear down, unblock.
	/// </summary>
	private IEnumerator SetWeaponSell(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();

		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();


		// As in the other openers, the front and focus animators are only turned off in
		// UNIT_SELECT mode.
		if(UnitChangeV2Data.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT){
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false); 
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		WeaponSellController ctrl = Singleton<UnitV2Instance>.Instance.InstanceWeaponSell().GetComponent<WeaponSellController>();
		ctrl.Init();
		// EndAction is assigned after Init, so it must not be needed during Init itself.
		ctrl.EndAction = this.SellWeaponEndAction;
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		// The model root and unit change view are destroyed only after the new screen has animated
		// in.
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();

		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Opens the unit list with the shared opening sequence, passing false to SetUnitList where the
	/// level-up and skill lists pass true, and closing through UnitListEndAction.
	/// </summary>
	private IEnumerator SetUnitList(){

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();

		yield return new WaitForSeconds(AnimationTime / 2.0f);


		Singleton<UnitMainV2Instance>.Instance.CreateUnitList();

		UnitListControllerV2.Request request = new UnitListControllerV2.Request(GameDataManager.Instance.userUnitData.Data,UnitMainV2Data.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum]);

		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
		Singleton<UnitListControllerV2>.Instance.SetUnitList(false);
		Singleton<UnitListControllerV2>.Instance.EndAction = UnitListEndAction;
	
		Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag",true);
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Opens the accessory list in sell or non-sell mode according to isSell and registers
	/// UnitAccessoryEndAction as the back key handler.
	/// </summary>
	private IEnumerator SetAccessoryList(bool isSell){

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();


		if(UnitChangeV2Data.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT){
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false); 
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);

		Singleton<UnitV2Instance>.Instance.InstanceUnitAccessory();
		// isSell is passed straight to the accessory controller; the rest of the sequence is the
		// same for both modes.
		AccessoryControllerV2.Instance.Init(isSell);
		Singleton<BackButtonManager>.Instance.SetEvent(this,UnitAccessoryEndAction,null);
		AccessoryControllerV2.Instance.AcceList.GetComponent<Animator>().SetBool("SceneAnimFlag",true);
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Opens the rune list with the shared opening sequence and registers UnitRuneListEndAction as
	/// the back key handler.
	/// </summary>
	private IEnumerator SetRuneList(){

		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();


		if(UnitChangeV2Data.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT){
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false); 
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		Singleton<UnitV2Instance>.Instance.InstanceUnitRuneList();
		Singleton<BackButtonManager>.Instance.SetEvent(this,UnitRuneListEndAction,null);
		Singleton<UnitV2Object>.Instance.UnitRuneList.GetComponent<Animator>().SetBool("SceneAnimFlag",true);
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Creates the awake item popup at once. It is written as a coroutine only so it can be started
	/// by name, and it finishes in the same frame.
	/// </summary>
	private IEnumerator SetAwakeItemList(){
		GameObject canvas = GameObject.Instantiate(Singleton<UnitV2Object>.Instance.AwakeItemListPopupPre);
		canvas.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		// The popup receives the UI canvas transform as its Parent.
		canvas.GetComponent<AwakeItemListController>().Parent = GameUIManager.Instance.Canvas.transform;
		GameUIManager.Instance.InitRectTransform(canvas,Vector3.one);

		yield break;
	}

	/// <summary>
	/// Opens the weapon exchange screen. Its animator flag and EndAction are set before Init.
	/// </summary>
	private IEnumerator SetUnitWeaponExchange(){
		
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();

		if(UnitChangeV2Data.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT){
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false); 
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);

		WeaponExchangeController com = Singleton<UnitV2Instance>.Instance.SetWeaponExchange().GetComponent<WeaponExchangeController>();
		com.anim.SetBool("SceneAnimFlag",true);
		com.EndAction = WeaponExchangeEndAction;
		com.Init();
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Opens the weapon strengthening screen. Its EndAction is set before Init, which receives null
	/// here.
	/// </summary>
	private IEnumerator SetUnitWeaponStrength(){
		
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();


		if(UnitChangeV2Data.Instance.Mode == UnitChangeV2Data.UnitMode.UNIT_SELECT){
			Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", false);
			Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", false); 
		}
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);

		WeaponStrengtheningController com = Singleton<UnitV2Instance>.Instance.SetWeaponStrength().GetComponent<WeaponStrengtheningController>();
		com.anim.SetBool("SceneAnimFlag",true);
		com.EndAction = WeaponStrengthEndAction;
		com.Init(null);
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Opens the unit list in level-up mode for the tutorial path.
	/// </summary>
	private IEnumerator SetUnitListLvUp(){
		
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		Singleton<UnitMainV2Instance>.Instance.CreateUnitList();
		UnitListControllerV2.Request request = new UnitListControllerV2.Request(GameDataManager.Instance.userUnitData.Data,UnitMainV2Data.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum]);
		// The list type is set before SetUserUnitData and SetUnitList so both run in LV_UP mode.
		UnitListControllerV2.Instance.type = UnitListControllerV2.ListType.LV_UP;
		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
		Singleton<UnitListControllerV2>.Instance.SetUnitList(true);
		Singleton<UnitListControllerV2>.Instance.EndAction = UnitListEndAction;
		
		Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag",true);
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<UnitV2Instance>.Instance.DestroyCollider();

		// When the tutorial step value is 24 or 25, the coroutine ends with the back button still
		// disabled while the collider has already been removed; otherwise the back button is
		// re-enabled.
		if (GameDataManager.Instance.userData.Tutorial == 24 || GameDataManager.Instance.userData.Tutorial == 25) {
			yield break;
		}

		Singleton<BackButtonManager>.Instance.SetEneble(true);
	}

	/// <summary>
	/// Opens the unit list in skill upgrade mode. When started from TutorialSkillUpGrade, it
	/// disables the list's buttons and shows the skill unit selection guide once the transition
	/// ends.
	/// </summary>
	private IEnumerator SetUnitLisSkillUpGradet(){
		
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
		coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
		coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
		
		Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		Singleton<UnitMainV2Instance>.Instance.CreateUnitList();

		// Copies the one-shot tutorial flag into the list and clears it here, so a later ordinary
		// opening does not inherit the tutorial state.
		UnitListControllerV2.Instance.isSkillUpGradeTuto = this.isTutorial;
		if(UnitListControllerV2.Instance.isSkillUpGradeTuto){
			UnitListControllerV2.Instance.IsEnableButtons(false);
		}
		this.isTutorial = false;

		UnitListControllerV2.Request request = new UnitListControllerV2.Request(GameDataManager.Instance.userUnitData.Data,UnitMainV2Data.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum]);

		UnitListControllerV2.Instance.type = UnitListControllerV2.ListType.SKILL_UP_GRADE;
		Singleton<UnitListControllerV2>.Instance.SetUserUnitData(request);
		Singleton<UnitListControllerV2>.Instance.SetUnitList(true);
		Singleton<UnitListControllerV2>.Instance.EndAction = UnitListEndAction;
		
		Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag",true);
		
		yield return new WaitForSeconds(AnimationTime / 2.0f);
		MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();

		// The guide is started only after the transition, when the list is on screen and input has
		// been restored.
		if(UnitListControllerV2.Instance.isSkillUpGradeTuto){
			Singleton<UnitMainV2Object>.Instance.TutorialGuide.GetComponent<TutorialGuideController>().Init(TutorialGuideController.GuideType.SKILL_UNIT_SELECT,null);
		}
		
	}

	/// <summary>
	/// Opens the awakening screen for the focused unit. It fills UnitData, the flags, EndAction and
	/// the cameras before Init, in the same shape as SetUnitLvUp.
	/// </summary>
	public void SetUnitAwake(){
		
		if (UnitMainV2Data.Instance.UnitData == null) {
			return;		
		}
		
		Singleton<UnitV2Instance>.Instance.InstanceAwake();
		
		Singleton<UnitAwakeController>.Instance.isUnitTop = true;
		Singleton<UnitAwakeController>.Instance.UnitData = UnitMainV2Data.Instance.UnitData;
		// After awakening, skill data, the skill balloon, animations, awake level state and the
		// party slot status are refreshed, and every occupied slot's model is reset.
		Singleton<UnitAwakeController>.Instance.EndAction =
			()=>
			{
				Singleton<UnitChangeV2Data>.Instance.GetSkillData();
				Singleton<UnitChangeV2Data>.Instance.GetSkillMaxData(UnitMainV2Data.Instance.UnitData);
				Singleton<UnitMainV2Controller>.Instance.SetSkillBallon(UnitMainV2Data.Instance.UnitData);
				Singleton<UnitV2Object>.Instance.UnitFrontAnim.SetBool("SceneAnimFlag", true);
				Singleton<UnitChangeV2Object>.Instance.UnitFocusAnim.SetBool("SceneAnimFlag", true); 
				Singleton<UnitMainV2Controller>.Instance.SetAwakeLvState(UnitMainV2Data.Instance.UnitData);
				Singleton<UnitChangeV2Object>.Instance.CurrentPartyObject.GetComponent<PartyViewControllerV2>().
					Unit[UnitMainV2Data.Instance.FocusUnitIndex].UpdateUnitStatus((UnitMainV2Data.Instance.UnitData));	
				for(int i=0;i<4;i++){
					if(Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel == null){
						continue;
					}				
					Singleton<UnitChangeControllerV2>.Instance.UnitMove[i].UnitModel.GetComponent<UnitModelV2>().ResetUnitModel();
				}

			};
		Singleton<UnitAwakeController>.Instance.CameraList.Add(Singleton<UnitV2Object>.Instance.UnitUICamera);
		for(int i=0;i<4;i++){
			Singleton<UnitAwakeController>.Instance.CameraList.Add(Singleton<UnitChangeModelControllerV2>.Instance.UnitCamera[i]);
		}
		Singleton<UnitAwakeController>.Instance.Init();
	}

	/// <summary>
	/// Plays the scene exit animation and changes to My Page after one second.
	/// </summary>
	public void MypageBackButton(){
		StartCoroutine(ChangeMypage());
	}

	private IEnumerator ChangeMypage(){
		
		GameSceneManager.Instance.PlayIOAnim(false);
		
		// The one-second wait lets the exit animation play before the scene is replaced.
		yield return new WaitForSeconds(1.0f);
		GameSceneManager.Instance.ChangeScene(SCENE_NAME.Mypage);
	}

	/// <summary>
	/// Used as the unit list EndAction; it starts the closing coroutine by name.
	/// </summary>
	private void UnitListEndAction(){
		StartCoroutine("EndListAnimation");
	}

	/// <summary>
	/// Reverses a unit list opening. It animates the list and cover out, rebuilds the unit change
	/// view behind them, waits the full AnimationTime, then destroys the cover and the list.
	/// </summary>
	private IEnumerator EndListAnimation(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		Singleton<UnitMainV2Object>.Instance.UnitListV2.GetComponent<Animator>().SetBool("SceneAnimFlag",false);
		Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag",false);
		GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit);
		Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
		// The rebuilt unit change view is moved to first sibling so it renders beneath the
		// outgoing list and cover.
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();
		yield return new WaitForSeconds(AnimationTime);
		Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();
		Singleton<UnitMainV2Instance>.Instance.DestroyUnitList();
		
		// In the UnitV2 scene with the skill tutorial pending, input stays blocked and control
		// passes to UnitMainV2Controller's tutorial; in every other case the back button and
		// collider are restored.
		if(GameSceneManager.Instance.nowSceneName == SCENE_NAME.UnitV2) {
			if (UnitV2Data.Instance.isSkillUpGradeTutorial) {
				Singleton<UnitMainV2Controller>.Instance.SetSkillUpGradeTutorial();
			} else {
				Singleton<BackButtonManager>.Instance.SetEneble(true);
				Singleton<UnitV2Instance>.Instance.DestroyCollider();
			}
		} else {
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<UnitV2Instance>.Instance.DestroyCollider();
		}
	}

	/// <summary>
	/// EndAction for weapon exchange; it starts the closing coroutine by name.
	/// </summary>
	public void WeaponExchangeEndAction(){
		StartCoroutine("EndWeaponExchangeAnimation");
	}

	/// <summary>
	/// Closing sequence for weapon exchange, in the same order as EndListAnimation but always
	/// restoring input at the end.
	/// </summary>
	private IEnumerator EndWeaponExchangeAnimation(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		Singleton<UnitV2Object>.Instance.WeaponExchange.GetComponent<WeaponExchangeController>().anim.SetBool("SceneAnimFlag",false);
		Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag",false);
		GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit);
		Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();
		yield return new WaitForSeconds(AnimationTime);
		Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();
		Singleton<UnitV2Instance>.Instance.DestroyWeaponExchange();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// EndAction for weapon strengthening.
	/// </summary>
	private void WeaponStrengthEndAction(){
		StartCoroutine("EndWeaponStrengthAnimation");
	}

	/// <summary>
	/// Closing sequence for weapon strengthening, mirroring EndWeaponExchangeAnimation.
	/// </summary>
	private IEnumerator EndWeaponStrengthAnimation(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		Singleton<UnitV2Object>.Instance.WeaponStrength.GetComponent<WeaponStrengtheningController>().anim.SetBool("SceneAnimFlag",false);
		Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag",false);
		GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit);
		Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();
		yield return new WaitForSeconds(AnimationTime);
		Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();
		Singleton<UnitV2Instance>.Instance.DestroyWeaponStrength();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Back key handler and closer for the accessory list.
	/// </summary>
	private void UnitAccessoryEndAction(){
		StartCoroutine("EndAccessoryAnimation");
	}

	private IEnumerator EndAccessoryAnimation(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		// The accessory list is closed by setting the integer UnitSceneFlag to 2 rather than
		// clearing a bool like the other screens.
		AccessoryControllerV2.Instance.AcceList.GetComponent<Animator>().SetInteger("UnitSceneFlag",2);
		Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag",false);
		GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit);
		Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();
		yield return new WaitForSeconds(AnimationTime);
		Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();
		Singleton<UnitV2Instance>.Instance.DestroyAccessory();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Back key handler and closer for the rune list.
	/// </summary>
	private void UnitRuneListEndAction(){
		StartCoroutine("EndRuneAnimation");
	}

	/// <summary>
	/// EndAction for weapon sell.
	/// </summary>
	private void SellWeaponEndAction(){
		StartCoroutine("UnitSellWeaponAnimation");
	}

	/// <summary>
	/// Closing sequence for weapon sell, with the same order as the other closers.
	/// </summary>
	private IEnumerator UnitSellWeaponAnimation(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		Singleton<UnitV2Object>.Instance.WeaponSell.GetComponent<Animator>().SetBool("SceneAnimFlag",false);
		Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag",false);
		GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit);
		Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();
		yield return new WaitForSeconds(AnimationTime);
		Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();
		Singleton<UnitV2Instance>.Instance.DestroyWeaponSell();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Closing sequence for the rune list.
	/// </summary>
	private IEnumerator EndRuneAnimation(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		Singleton<UnitV2Object>.Instance.UnitRuneList.GetComponent<Animator>().SetBool("SceneAnimFlag",false);
		Singleton<UnitMainV2Object>.Instance.CoverBg.GetComponent<Animator>().SetBool("UnitBgFlag",false);
		GameSceneManager.Instance.ChangeHeaderName(HEADER_NAME.Unit);
		Singleton<UnitMainV2Controller>.Instance.SetUnitChange();
		Singleton<UnitMainV2Object>.Instance.UnitChangeV2.transform.SetAsFirstSibling();
		yield return new WaitForSeconds(AnimationTime);
		Singleton<UnitMainV2Instance>.Instance.DestroyCoverBg();
		Singleton<UnitV2Instance>.Instance.DestroyRunelist();
		Singleton<BackButtonManager>.Instance.SetEneble(true);
		Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Saves the party to the server first if it has changed, then starts ChangeSceneTraining. Both
	/// branches end there, so training starts whether or not a save was needed.
	/// </summary>
	public IEnumerator StartTraining(){
		Singleton<BackButtonManager>.Instance.SetEneble(false);
		Singleton<UnitV2Instance>.Instance.InstanceUnitCollider();
		if (Singleton<UnitMainV2Controller>.Instance.IsPartyChange()) {
			GameUIManager.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);

			Singleton<BackButtonManager>.Instance.SetEneble(false);
			
			// The party save request goes to the api/party/save path under the server program
			// path, with the form data built by UnitMainV2Controller.SetPartyChange.
			string Url = Singleton<NetworkManager>.Instance.GetUrl(Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/party/save", null, true);
			Dictionary<string, string> Data = Singleton<UnitMainV2Controller>.Instance.SetPartyChange();
			
			// The response is polled once per frame until done and is disposed when the using
			// block exits.
			using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.Download(Url, Data, true, true, null, true))
			{
				while (!response.IsDone)
				{
					yield return null;
				}

				// The registered back events are cleared after the save, because the scene is
				// about to change.
				Singleton<BackButtonManager>.Instance.ButtonListClear();

				GameUIManager.Instance.ctrlLoading.DestroyLoadingWindow();
				
				
				Singleton<BackButtonManager>.Instance.SetEneble(false);
			}

			StartCoroutine("ChangeSceneTraining");
		}else{
			StartCoroutine("ChangeSceneTraining");
		}
	}

	/// <summary>
	/// Covers the screen, fades the models, waits half of AnimationTime, then prepares the training
	/// quest data and switches to the Battle scene.
	/// </summary>
	private IEnumerator ChangeSceneTraining(){
			
			GameObject coverbg = Singleton<UnitMainV2Instance>.Instance.InstanceCoverBg();
			coverbg.transform.FindChild("Panel/BackGround").GetComponent<Image>().sprite = UnitMainV2Data.Instance.BgSprite;
			coverbg.GetComponent<Animator>().SetBool("UnitBgFlag",true);
			
			Singleton<UnitChangeModelControllerV2>.Instance.UnitModelFadeOut();
			
			yield return new WaitForSeconds(AnimationTime / 2.0f);

			// The training quest data is set before ChangeScene, so the Battle scene can read it
			// when it loads.
			UserDataController.Instance.SetTrainingQuestData();
			GameSceneManager.Instance.ChangeScene(SCENE_NAME.Battle);
			MonoBehaviourCustom.Destroy(Singleton<UnitChangeV2Object>.Instance.UnitModelRoot);
			Singleton<UnitMainV2Instance>.Instance.DestroyUnitChange();
			Singleton<BackButtonManager>.Instance.SetEneble(true);
			Singleton<UnitV2Instance>.Instance.DestroyCollider();
	}

	/// <summary>
	/// Shows an informational popup saying the warehouse is fully extended, together with the
	/// current capacity for the given type.
	/// </summary>
	private void InstanceMaxWarehousePopup(ExtensionsType type){
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Popup01Medium"));
		obj.transform.SetParent(GameUIManager.Instance.Canvas.transform);
		GameUIManager.Instance.InitRectTransform(obj,Vector3.one);

		// Stays empty if the type matches neither branch; the enum has only the two values handled
		// here.
		string limitNum = string.Empty;
		if(type == ExtensionsType.Artifact){
			limitNum = GameDataManager.Instance.userData.ArtifactMax.ToString();
		}else if(type == ExtensionsType.Weapon){
			limitNum = GameDataManager.Instance.userData.weapon_max.ToString();
		}

		PopupObjects com = obj.GetComponent<PopupObjects>();
		com.titleText.text = "確認";
		// The body text ends with the capacity; for example, with weapon_max 500 it ends with the
		// number 500.
		com.detailText.text = "倉庫は最大まで拡張されています。\nこれ以上拡張出来ません。\n\n" +
								"現在の所持可能数" +limitNum;


		// One accepted click on the positive button closes the popup and destroys it after its
		// close animation.
		ObservableExtensions.Subscribe(
			Observable.First(
				Observable.Where(
					com.positiveBtn.OnClickAsObservable() ,
					x =>
					Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)
					)
				),
			_ =>
		{
			com.closeAnim.WaitBooleanEndEvent("PopupFlag",false,() =>
                                                     {
				MonoBehaviourCustom.Destroy(obj);
			});
		});
	}

	/// <summary>
	/// Starts the two voice loads that SetSkillUpGrade waits for. Each load raises LoadingCount
	/// before its coroutine starts and raises LoadCompCount in its completion callback, so after
	/// both finish the counts are 2 and 2.
	/// </summary>
	private void LoadUnitVoice()
	{
		// The count is raised before starting the coroutine, so a callback that ran at once could
		// not make the completed count exceed the started count.
		this.LoadingCount ++;
		
		// 感情音声読み込み
		this.StartCoroutine(
			Singleton<CriSoundInstaller>.Instance.BindEmotionSE(
				"ue0001",
				() =>
				{
					// The shared emotion sound effects are loaded after binding, and then the load
					// is counted as complete.
					Singleton<CriSoundLoader>.Instance.LoadEmotionSE("ue0001");
					this.LoadCompCount ++;
				}));

		this.LoadingCount ++;

		// キャラ音声読み込み
		this.StartCoroutine(
			Singleton<CriSoundLoader>.Instance.InstallAndBindUnitVoice(
				Singleton<UnitMainV2Data>.Instance.UnitData.unitDM.id,
				() =>
				{
					// Once the focused unit's voice is installed and bound, its character select
					// voice is loaded, and then the load is counted as complete.
					Singleton<CriSoundLoader>.Instance.LoadUnitEtcVoice(
						Singleton<UnitMainV2Data>.Instance.UnitData.unitDM.id,
						CriSoundModel.EtcVoice.CharaSelect
						);
					this.LoadCompCount ++;
				},
				null
				));
	}

	/// <summary>
	/// Decides whether the skill upgrade tutorial should start for the focused unit. It runs only
	/// when the user's tutorial flag is set, the unit is level 10 or above, and none of its attack
	/// or special attack skills is rank 2 or higher.
	/// </summary>
	public void SetSkillUpGradeTutorial()
	{
		if(!GameDataManager.Instance.userData.isSkillUpGradeTuto){
			return;
		}

		// Picks the unit id from the current party clone by slot. An index outside 0 to 3 leaves
		// u_id at 0.
		PartyData partyData = Singleton<UnitMainV2Data>.Instance.CloneData[UnitMainV2Data.Instance.CurrentPartyNum];
		long u_id = 0;
		if(UnitMainV2Data.Instance.FocusUnitIndex == 0){
			u_id = partyData.unit01_id;
		}else if(UnitMainV2Data.Instance.FocusUnitIndex == 1){
			u_id = partyData.unit02_id;
		}else if(UnitMainV2Data.Instance.FocusUnitIndex == 2){
			u_id = partyData.unit03_id;
		}else if(UnitMainV2Data.Instance.FocusUnitIndex == 3){
			u_id = partyData.unit04_id;
		}

		// Units below level 10 leave the tutorial flag untouched. For example, a level 9 unit
		// returns here and a level 12 unit continues.
		if(GameDataManager.Instance.userUnitData.Data[u_id].level < 10){
			return;
		}
		
		// Loads the unit's skill data first, since both loops below read the command tables it
		// fills.
		UnitChangeV2Data.Instance.GetSkillOneData(GameDataManager.Instance.userUnitData.Data[u_id]);

		// Cleared before the checks, so any early return below leaves the tutorial off.
		UnitV2Data.Instance.isSkillUpGradeTutorial = false;
	
		foreach(KeyValuePair<int, Dictionary<int,Skill>> command in UnitChangeV2Data.Instance.UnitAttackCommand[u_id]){
			foreach(KeyValuePair<int,Skill> skilldata in command.Value){
				// One skill at rank 2 or higher means the unit has already been upgraded, so the
				// tutorial is not started.
				if(skilldata.Value.SkillRank >= 2){
					return;
				}
			}
		}

		foreach(KeyValuePair<int, Dictionary<int,Skill>> command in UnitChangeV2Data.Instance.UnitSpAttackCommand[u_id]){
			foreach(KeyValuePair<int,Skill> skilldata in command.Value){
				if(skilldata.Value.SkillRank >= 2){
					return;
				}
			}
		}

		// Reached only when every attack and special attack skill is below rank 2; for example, a
		// level 12 unit whose skills are all rank 1 starts the tutorial.
		UnitV2Data.Instance.isSkillUpGradeTutorial = true;

		Singleton<UnitMainV2Controller>.Instance.SetSkillUpGradeTutorial();
	}

	/// <summary>
	/// Warehouse kinds for the extension buttons and the max-capacity popup; the file also imports
	/// it under the alias ExtentionType.
	/// </summary>
	public enum ExtensionsType{
		Artifact,
		Weapon,
	}
}
