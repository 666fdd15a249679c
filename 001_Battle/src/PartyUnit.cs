/*
 * Drives one party slot card. Set stores the unit, or an empty SetNoUnit placeholder when none is
 * passed, shows or hides status and job icon depending on whether the id is 0, and refreshes the
 * UnitStatusView on this object. The click methods send Manager either to the detail window or to
 * the swap flow. PositionChange slides the card horizontally over a few fixed-update steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PartyUnit : MonoBehaviourCustom
{
	/// <summary>
	/// シーンと情報を保有するScriptじゃ
	/// </summary>
	public UnitChangeController Manager;
	/// <summary>
	/// Unitのデータ入っとるよ
	/// </summary>
	public UserUnitData Data;
	/// <summary>
	/// Hp等の表示じゃよ
	/// </summary>
	public GameObject Status;
    /// <summary>
    /// ジョブ表示置いとく場所　インスペクター上で
    /// </summary>
    public GameObject JobIcon;
    public GameObject PlayerIcon;
    /// <summary>
    /// The last move value passed to PositionChange; a new slide starts only when the incoming
    /// value differs from it.
    /// </summary>
    public float move;

    public RectTransform recttransform;

    /// <summary>
    /// Target x from the latest PositionChange call, stored even when no slide starts.
    /// </summary>
    public float SetPosition;

    /// <summary>
    /// The slot index handed to Manager.SetPrivUnit when this card is chosen.
    /// </summary>
    public int FormationIndex;
    void Start()
    {
    }

    /// <summary>
    /// Unitのスタータス画面を代入するよ
    /// </summary>
    public void Set(int formationIndex,UserUnitData data = null)
    {
        // A null unit becomes a placeholder, so Data is never null after Set.
        if (data == null)
        {
            Data = new UserUnitData();
            Data = Data.SetNoUnit();
        }
        else Data = data;

        // Id 0 marks an empty slot, so its status panel and job icon are hidden.
        if (Data.id == 0)
        {
            SetStatusActive(false);
        }
        else SetStatusActive(true);

        GetComponent<UnitStatusView>().SetData(Data);
		GetComponent<UnitStatusView>().UpdateUnitStatus();
        FormationIndex = formationIndex;
    }

	/// <summary>
	/// Unitのステータスを更新するよ
	/// </summary>
	public void UpdateUnit()
	{
        if (Data.id != 0)
        {
            // Reloads the unit by id from the shared user unit data so that edits made elsewhere
            // appear; empty slots are skipped.
            Data = Singleton<GameDataManager>.Instance.userUnitData.Data[Data.id];
            GetComponent<UnitStatusView>().SetData(Data);
            GetComponent<UnitStatusView>().UpdateUnitStatus();
        }
	}

    /// <summary>
    /// A filled slot hides the 3D model and opens the detail window, using PartyAndUnitListUpdate
    /// as its callback; an empty slot goes straight to Manager.SetPrivUnit.
    /// </summary>
    public void SetUserUnitDetail()
    {
		if (Data.id != 0)
		{
			Manager.UnitModelController.gameObject.SetActive(false);
            Manager.DetailInstance().CreateUnitDetailWindow(Data, Manager.PartyAndUnitListUpdate);
		}
        else
        {
            Manager.SetPrivUnit(FormationIndex,Data);
        }
    }

	/// <summary>
	/// Unitの詳細開くよ
	/// </summary>
	public void UnitDetail()
	{
		if (Data.id != 0 )
		{
			Manager.UnitModelController.gameObject.SetActive(false);
            Manager.DetailInstance().CreateUnitDetailWindow(Data, Manager.PartyAndUnitListUpdate);
        }
    }

    public void UnitChange()
    {
        Manager.SetPrivUnit(FormationIndex, Data);
    }

    //変更ポップ呼び出し
    public void Click()
	{
        Manager.SetPrivUnit(FormationIndex, Data);

        Action action = Manager.UnitListClose;
        // Registers Manager.UnitListClose as the back-button action for this step.
        Singleton<BackButtonManager>.Instance.SetEvent(this, action);
    }

	void Update(){
	}

	public void SetStatusActive(bool flag)
	{
		Status.SetActive(flag);
		JobIcon.SetActive(flag);
	}

    public void SetPlayserIcon(bool flag)
    {
        PlayerIcon.SetActive(flag);
    }

    public void PositionChange(Vector2 posi,float move)
    {
        SetPosition = posi.x;
        if (move != this.move)
        {
            // The slide starts from the card's current position, so a slide begun during another
            // slide continues from where the card is.
            StartCoroutine(PositionChangeCoroutine(posi, recttransform));
            this.move = move;
        }
    }

    IEnumerator PositionChangeCoroutine(Vector2 posi,RectTransform rect)
    {
        float x = posi.x - rect.anchoredPosition.x;
        Vector2 vec = rect.anchoredPosition;

        // Three steps of one sixth each cover half the distance, then the last line snaps to the
        // target. For example, from x 0 to 60 the card moves to 10, 20, 30 and then 60.
        for(int time = 1;time<4;time++)
        {
            rect.anchoredPosition = new Vector2(vec.x + (x / 6) * time, vec.y);
            yield return new WaitForFixedUpdate();
        }
        rect.anchoredPosition = posi;
    }
}
