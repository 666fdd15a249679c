/*
 * Places the party's unit models in fixed slots and reorders them when one is dragged. Init builds
 * the model list from the child objects in order and records each home position and the slot
 * spacing. Move takes the index of a model that has left its home and shifts its neighbours by
 * whole slots. It sends the per-model shifts to UnitChangeController. SetUnit then snaps that
 * model into place, re-sorts the list and renumbers it. Num and AllLenge carry the dragged index
 * and net shift from Move to SetUnit, so Move must come first.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class UnitChangeModelController : MonoBehaviourCustom {
    public UnitChangeController Controller;
    /// <summary>
    /// Kept in slot order; SetUnitCoroutine re-sorts it after each move.
    /// </summary>
    private List<UnitModel> UnitModelObj = new List<UnitModel>();
    /// <summary>
    /// Index of the model passed to the last Move.
    /// </summary>
    private int Num;
    /// <summary>
    /// Home slot positions in child order, never changed after Init.
    /// </summary>
    private List<Vector3> Position = new List<Vector3>();
    /// <summary>
    /// Net number of slots the dragged model moves: positive when models below it shifted, negative
    /// when models above it shifted.
    /// </summary>
    private float AllLenge;
    private long[] id = new long[4];
    /// <summary>
    /// Distance between the first two slots, used as the width of one slot.
    /// </summary>
    private float Lenge;


	private void Awake () {
		
	}

	private void Start () {
		
	}

	private void Update () {
		
	}

    /// <summary>
    /// Expects at least two children, with move, the focus icons and the four party ids covering
    /// each child index.
    /// </summary>
    public void Init(Canvas canvas, UnitMove[] move) {
        PartyData data = Controller.GetPartyData();
        id = new long[] { data.unit01_id, data.unit02_id, data.unit03_id, data.unit04_id };
        int i = 0;
        foreach(Transform ob in gameObject.transform) {
            UnitModel model = ob.gameObject.GetComponent<UnitModel>();
            UnitModelObj.Add(model);
            model.Subcamera = transform.parent.gameObject.GetComponent<Camera>();
            model.Init(move[i]);
            model.InitPosition(canvas, Controller.FocusIconController.Icon[i]);
            model.num = i;
            model.Controller = this;
            model.Set(id[i]);
            model.SetPosition = ob.position.x;
            Position.Add(ob.position);
            i++;
        }
        // The Vector3 values are converted to Vector2, so only x and y count toward the spacing.
        Lenge = Vector2.Distance(Position[0],Position[1]); 
    }

    public void ModelUpdate() {
        PartyData data = Controller.GetPartyData();
        // Party ids are reapplied in current list order, so the models show the party as stored.
        id = new long[] { data.unit01_id, data.unit02_id, data.unit03_id, data.unit04_id };
        int i = 0;
        foreach (UnitModel Ob in UnitModelObj) {
            Ob.num = i;
            Ob.gameObject.GetComponent<UnitModel>().Set(id[i]);
            i++;
        }
        // leaderIndex is 1-based; a value of 0 gives -1 and no model is marked as leader.
        SetLeaderCircle(data.leaderIndex - 1);
    }

    public void Move(int num) {
        Num = num;
        float[] logic = new float[4];
        AllLenge = 0;
        
        Vector3 Lengemulti = UnitModelObj[num].gameObject.transform.position - Position[num];
        // Drag offset in slots; a 0.6-slot drag to +x gives Multi 0.6.
        float Multi = Lengemulti.x / Lenge;
        for (int i = 0; i < UnitModelObj.Count; i++) {
            float n = i - num;
            if(i != num) { 
                if(Multi >= 0) {
                    // For the model just below num, a equals Multi, so it shifts once the drag
                    // passes half a slot. Two below, it needs more than 1.5.
                    float a = n + Multi + 1;
                    
                    if(a > 0.5f) {
                        a = 1;
                    } else {
                        a = 0;
                    } 
                    // Only models with a lower index shift (by -Lenge); models above num return
                    // home.
                    if(i < num) {
                        AllLenge += a;
                        logic[i] = -a;
                        UnitModelObj[i].PositionChange(new Vector3(Position[i].x + (Lenge * -a), Position[i].y, Position[i].z),a);
                    } else {
                        UnitModelObj[i].PositionChange(new Vector3(Position[i].x, Position[i].y, Position[i].z),0);
                        logic[i] = 0;
                    }
                } else {
                    // For the model just above num, a is 1 + Multi, so it shifts by +Lenge once
                    // Multi drops below -0.5.
                    float a = n + Multi;
                    if (a < 0.5f) {
                        a = -1;
                    } else {
                        a = 0;
                    }
                    if (i > num) {
                        AllLenge += a;
                        logic[i] = -a;
                        UnitModelObj[i].PositionChange(new Vector3(Position[i].x + (Lenge * -a), Position[i].y, Position[i].z), a);
                    } else {
                        UnitModelObj[i].PositionChange(new Vector3(Position[i].x, Position[i].y, Position[i].z), 0);
                        logic[i] = 0;
                    }
                }
            }
        }
        // The dragged model's entry holds the net slot shift instead of its own offset.
        logic[num] = AllLenge;
        Controller.UnitModelMove(logic, Multi, num);
    }

    public void Play() {
        foreach (UnitModel Ob in UnitModelObj) {
            Ob.ModelPlay();
        }
    }

    public void SetUnit() {
        SetUnitCoroutine();
    }

    private void SetUnitCoroutine() {
        // Moves the dragged model AllLenge slots from its home; z is kept from its current
        // transform.
        UnitModelObj[Num].SetPosition = Position[Num].x + (Lenge * AllLenge);
        UnitModelObj[Num].gameObject.transform.position = new Vector3(Position[Num].x + (Lenge * AllLenge), Position[Num].y, UnitModelObj[Num].transform.position.z);
        // Sorts by SetPosition, largest first. Values are scaled by 10 before the int cast, so
        // models less than 0.1 apart compare equal.
        UnitModelObj.Sort((a,b) => UnitSort(a.SetPosition * 10,b.SetPosition * 10));

        // After sorting, each model takes the home x and index of the slot it now occupies.
        for(int i = 0; i < UnitModelObj.Count; i++) {
            UnitModelObj[i].position = 0;
            UnitModelObj[i].num = i;
            UnitModelObj[i].SetPosition = Position[i].x;
        }
        Controller.UnitModelStop(Num,AllLenge);
    }

    private int UnitSort(float a,float b) {
        return (int)(b - a);
    }

    public void SetModelDragFlag(bool flag) {
        foreach (UnitModel Ob in UnitModelObj) {
            Ob.SetDragFlag(flag);
        }
    }

    /// <summary>
    /// Marks the model at index as leader; any index outside the list clears every circle.
    /// </summary>
    public void SetLeaderCircle(int index) {
        for (int i = 0; i < UnitModelObj.Count; i++) {
            var flag = (index == i);
            UnitModelObj[i].isLeader = flag;
            UnitModelObj[i].SetLeaderCircle(flag);
        }
    }


}
