/*
 * Drives the unit sort popup. Job and element priorities are bitmasks with one bit per button
 * index; the buttons flip these bits, and UnitSortV2 saves them along with the chosen sort type.
 * Active loads the saved values, sets the toggles to match and registers a back button event that
 * closes without saving. UnitSortButton saves, sorts the unit list, then closes. Both close paths
 * block back button and touch input until the close animation finishes, then move the popup under
 * the list controller and destroy it.
 */
using UnityEngine;

public class UnitSortControllerV2 : MonoBehaviourCustom
{
	public GameObject[] EmptyObject;
	public GameObject[] BlackPanel;
	public GameObject[] jobButton;
	public GameObject[] ElementButton;
	public UnitListControllerV2 controller;

	public Color ONcolor;
	public Color OFFcolor;

	//ジョブがONになっているかどうかのフラグ
	private bool Flag;

	//ジョブの優先表示状態フラグ
	private int PriorityJobFlag;
	private int PriorityElementFlag;

	private UnitSortV2.SortType SortFlag;

	/// <summary>
	/// アニメーションするユニット
	/// </summary>
	public OnEventWaitAnimator CloseAnim;

	private void Awake()
	{
		foreach(GameObject button in this.jobButton)
		{
			int id= button.GetComponent<UnitJobButtonV2>().JobId;
			// A job whose master entry has active 0 shows its empty placeholder; otherwise its
			// mini icon is loaded with the id padded to four digits, so id 3 gives
			// jo0003_mini_tex.
			if(CacheManager.JobMasterData[id.ToString()].active == 0)
			{
				this.EmptyObject[id - 1].SetActive(true);
			}
			else
			{
				this.EmptyObject[id - 1].SetActive(false);
				UIAssetLoadController lLoadController = button.GetComponent<UIAssetLoadController>();
				lLoadController.LoadUIsize = LoadingController.LOAD_UI_SIZE.L32x32;
				string lAssetPath = string.Format("/Image/icon/job_mini/jo{0:D4}_mini_tex", id);
				lLoadController.Load(lAssetPath, false, true);
			}
		}

		PriorityJobFlag = 0;
		// ~0 sets all 32 bits, so every job and element counts as prioritized until saved values
		// are loaded.
		PriorityJobFlag = ~PriorityJobFlag;

		PriorityElementFlag = 0;
		PriorityElementFlag = ~PriorityElementFlag;

		int SortType = UnitSortV2.LoadSortDefaultType();
		// The saved sort type is an int; parsing its decimal text turns it into the matching
		// SortType value.
		SortFlag = (UnitSortV2.SortType)System.Enum.Parse( typeof( UnitSortV2.SortType ), SortType.ToString() );

		InitJobButton();
		InitElementButton();
	}

	//Buttonの初期化
	private void InitJobButton()
	{
		int i = 0;
		foreach(GameObject button in jobButton){
			UnitJobButtonV2 UnitButton = button.GetComponent<UnitJobButtonV2>();
			// Buttons get JobId 0, 1, 2 and so on in array order, and that index is the bit they
			// control in PriorityJobFlag.
			UnitButton.JobId = i;
			UnitButton.Controller = this;
			UnitButton.Init();
			i++;
		}
	}
	//Buttonの初期化
	private void InitElementButton()
	{
		int i = 0;
		foreach(GameObject button in ElementButton){
			UnitJobButtonV2 UnitButton = button.GetComponent<UnitJobButtonV2>();
			UnitButton.ElementId = i;
			UnitButton.Controller = this;
			UnitButton.InitElement();
			i++;
		}
	}

	//ジョブを優先表示させるかどうかの処理
	public void SetPriortyJobFlag(int num, string name)
	{
		// XOR flips a single bit: with all bits set, num 2 clears bit 2 (value 4), and a second
		// call sets it again.
		PriorityJobFlag = PriorityJobFlag ^ (1 << num);
	}

	//属性を優先表示させるかどうかの処理
	public void SetPriortyElementFlag(int num)
	{
		PriorityElementFlag = PriorityElementFlag ^ (1 << num);
	}

	public void SetSortType(UnitSortV2.SortType type)
	{
		SortFlag = type;

		// The other sort buttons are switched off, so only the chosen one stays lit and locked.
		foreach(UnitSortButtonV2 button in GetComponentsInChildren<UnitSortButtonV2>(true))
		{
			if(button.type != SortFlag)
				button.Off();
		}
	}

	/// <summary>
	/// OKボタンを押したときに起こすアクション
	/// </summary>
	public void UnitSortButton()
	{
		// 戻るボタンを無効化する（ソート処理が終わるまでは戻れないようにする）
		Singleton<BackButtonManager>.Instance.SetEneble(false);

		// 全体のタッチを処理を止める
		Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

		// The two masks and the sort type are saved before the list sort runs.
		UnitSortV2.SavePriorityJob(PriorityJobFlag);
		UnitSortV2.SavePriorityElement(PriorityElementFlag);
		UnitSortV2.SaveSortDefaultType(SortFlag);

		this.controller.UnitListSort();

		// The remaining steps are handed to CloseAnim, keyed on the PopupFlag bool; they restore
		// input, remove the back event registered in Active and destroy the popup.
		CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
		{
			Singleton<UnitListControllerV2>.Instance.SetSortName();
			this.gameObject.transform.SetParent(controller.transform);
			Singleton<BackButtonManager>.Instance.DeleteLastEvent();

			// 戻るボタンを有効化する
			Singleton<BackButtonManager>.Instance.SetEneble(true);

			// 全体のタッチを処理を有効化する
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);

			Destroy(this.gameObject);
		});
	}

	public void Active()
	{
		gameObject.SetActive(true);
		// While open, the popup sits under the footer's parent; either close path moves it back
		// under the list controller.
		gameObject.transform.SetParent(SingletonMonoBehaviour<FooderController>.Instance.transform.parent);

		//保存してある値を収納します
		PriorityJobFlag = UnitSortV2.LoadPriorityJob();
		PriorityElementFlag = UnitSortV2.LoadPriorityElement();

		//trueに設定したならtoggleの描画更新
		foreach(GameObject button in jobButton){
			UnitJobButtonV2 ScrollData = button.GetComponent<UnitJobButtonV2>();
			// A toggle is on when its bit is set: with a mask of 5 (binary 101), JobId 0 and 2 are
			// on and JobId 1 is off.
			int bit = 1 << ScrollData.JobId;
			int flag = PriorityJobFlag & bit;
			ScrollData.button.isOn = (flag == bit)?true:false;
		}

		foreach(GameObject button in ElementButton){
			UnitJobButtonV2 ScrollData = button.GetComponent<UnitJobButtonV2>();
			int bit = 1 << ScrollData.ElementId;
			int flag = PriorityElementFlag & bit;
			ScrollData.button.isOn = (flag == bit)?true:false;
		}

		//保存してある値を収納します
		PriorityJobFlag = UnitSortV2.LoadPriorityJob();
		PriorityElementFlag = UnitSortV2.LoadPriorityElement();

		int SortType = UnitSortV2.LoadSortDefaultType();
		SortFlag = (UnitSortV2.SortType)System.Enum.Parse( typeof( UnitSortV2.SortType ), SortType.ToString() );

		// Closing with the back button never saves, so bits flipped in the popup are not written
		// out.
		Singleton<BackButtonManager>.Instance.SetEvent(this, () => 
		{			
			// 戻るボタンを無効化する（ソート処理が終わるまでは戻れないようにする）
			Singleton<BackButtonManager>.Instance.SetEneble(false);

			// 全体のタッチを処理を止める
			Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);

			CloseAnim.WaitBooleanEndEvent("PopupFlag", false, delegate()
			{
				this.gameObject.transform.SetParent(controller.transform);

				// 戻るボタンを有効化する
				Singleton<BackButtonManager>.Instance.SetEneble(true);

				// 全体のタッチを処理を有効化する
				Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);

				Destroy(this.gameObject);
			});
		});
	}

	public void NoActive()
	{
		Singleton<BackButtonManager>.Instance.PushBackButton();
	}

	public void SetElementBlackPanel(bool isActive, int id)
	{
		// id indexes BlackPanel directly and must be within its length.
		this.BlackPanel[id].SetActive(isActive);
	}

}
