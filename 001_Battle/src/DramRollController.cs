/*
 * Scrolls a vertical drum of registered objects by a drag inside a narrow screen area, with
 * inertia and snapping. Update does nothing until SetupEnd is called. While pressed, it moves
 * every object by the clamped frame delta; after release, it lowers that speed by 1 per frame, and
 * once the speed is zero MoveStop steps the list toward the object nearest y 0. Objects outside
 * ±500 local y are deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public class DramRollController : MonoBehaviourCustom {
	/// <summary>
	/// Per-frame scroll in local units: clamped to ±25 while dragging and reduced by 1 per frame
	/// after release.
	/// </summary>
	private float moveSpeed;
	/// <summary>
	/// Signed distance to the snap target; MoveStop steps every object 1 unit toward it per call.
	/// </summary>
	private float backMoveSpeed;
    public bool isSetEnd = false;
    public bool isMoveing = false;
    List<GameObject> objList = new List<GameObject>();
    /// <summary>
    /// Sentinel meaning no previous press; inputPos holds it between drags, so the first pressed
    /// frame only records the position.
    /// </summary>
    private Vector3 offPos = new Vector3(99999f, 99999f, 99999f);
    private Vector3 inputPos = new Vector3(99999f, 99999f, 99999f);
    /// <summary>
    /// Viewport x at the center of the touch area; presses count only within 0.1 of it horizontally
    /// and between 0.3 and 0.7 vertically.
    /// </summary>
    public float CenterPointX = 0.4f;

    // セットアップ完了
    public void SetupEnd() {
        isSetEnd = true;
    }
    
    /// <summary>
	/// オブジェクトをセットする
	/// </summary>
	/// <param name="obj">Object.</param>
    public void SetObj(GameObject obj) {
        // Visibility is set at registration with the same ±500 range used during scrolling, e.g. y
        // 600 starts hidden.
        objList.Add(obj);
        if (obj.transform.localPosition.y < -500f || obj.transform.localPosition.y > 500f) {
            obj.SetActive(false);
        } else {
            obj.SetActive(true);
        }
    }
    
    /// <summary>
    /// 全体的なオブジェクトの移動
    /// </summary>
	private void Move(){
		if(moveSpeed != 0f) {
            isMoveing = true;
        } else {
            isMoveing = false;
        }
		for (int i = 0; i < objList.Count; i++) {
            Vector3 pos = objList [i].transform.localPosition;
            pos.y += moveSpeed;
            objList [i].transform.localPosition = pos;
			// Checked after each object moves. When moving down and the first object drops below
			// 0, the whole list shifts up so it sits at 0; when moving up, the same happens for
			// the last object above 0.
			if(moveSpeed < 0f) {
                if (objList[0].transform.localPosition.y < 0) {
                    BackPos(-objList[0].transform.localPosition.y);
                }
            } else if(moveSpeed > 0f) {
                if (objList[objList.Count - 1].transform.localPosition.y > 0) {
                    BackPos(-objList[objList.Count - 1].transform.localPosition.y);
                }
            }
            if (pos.y < -500f || pos.y > 500f) {
                objList[i].SetActive(false);
            } else {
                objList[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// 全体リストの位置合わせ用
    /// </summary>
    /// <param name="dlt">Dlt.</param>
    private void BackPos(float dlt) {
        for (int i = 0; i < objList.Count; i++) {
            Vector3 pos = objList[i].transform.localPosition;
            pos.y += dlt;
            objList[i].transform.localPosition = pos;
            if (pos.y < -500f || pos.y > 500f) {
                objList[i].SetActive(false);
            } else {
                objList[i].SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// タッチ解除後の戻り値を確認し、一番0に近いオブジェクトの位置の差分値をもとめる
    /// </summary>
    private void MoveStop() {
        // If any object is within 1 unit of y 0, the list counts as aligned and nothing moves.
        // Otherwise backMoveSpeed becomes minus the y of the object closest to the line, with
        // distance measured from a point at the first object's x and z but y 0.
        Vector3 zeroPos = Vector3.zero;
        if (objList.Count > 0) {
            zeroPos = objList[0].transform.localPosition;
            zeroPos.y = 0f;
        }
        float retDis = float.MaxValue;
        for (int i = 0; i < objList.Count; i++) {
            if (objList[i].transform.localPosition.y < 1f && objList[i].transform.localPosition.y > -1f) {
                return;
            }
            float dis = Vector3.Distance(zeroPos, objList[i].transform.localPosition);
            if (retDis > dis) {
                retDis = dis;
                backMoveSpeed = -objList[i].transform.localPosition.y;
            }
        }
        
        // Every object steps 1 unit toward the target, e.g. the nearest object at y 3.5 moves to
        // 2.5, then 1.5, then 0.5, where the alignment check stops it.
        for (int i = 0; i < objList.Count; i++) {
            Vector3 pos = objList[i].transform.localPosition;
			if(backMoveSpeed != 0f){
                pos.y += backMoveSpeed / Mathf.Abs(backMoveSpeed);
            }
            objList [i].transform.localPosition = pos;
            if (pos.y < -500f || pos.y > 500f) {
                objList[i].SetActive(false);
            } else {
                objList[i].SetActive(true);
            }
		}
		
		// Moves backMoveSpeed one unit toward 0; the next call recomputes it from the positions
		// anyway.
		backMoveSpeed += (backMoveSpeed > 0f) ?  -1 : (backMoveSpeed != 0f) ? 1 : 0;

        isMoveing = false;
    }

    private void Update() {
        if (!isSetEnd) {
            return;
        }
        // タッチエフェクト
        if (Input.GetMouseButton(0)){
            // Presses outside the area are ignored entirely, leaving the speed and the last
            // position unchanged.
            if (!IsInArea()) {
                return;
            }
            // The first pressed frame only stores the position; later frames move by the delta
            // since the previous frame.
            if (inputPos != offPos) {
                moveSpeed = GetPosDlt();
                inputPos = Input.mousePosition;
                Move();
            } else {
                inputPos = Input.mousePosition;
            }
        } else {
            // After release the list glides while the speed decays, then snaps once it reaches
            // zero.
            if (moveSpeed != 0f){
				Move();
                SubMoveSpeed();
			} else {
                MoveStop();
            }
            inputPos = offPos;
		}
	}

    /// <summary>
    /// タッチ可能位置を取るエリアを指定
    /// </summary>
    /// <returns><c>true</c>, if area was ined, <c>false</c> otherwise.</returns>
    private bool IsInArea() {
        Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
        if (pos.x < CenterPointX - 0.1f || pos.x > CenterPointX + 0.1f) {
            return false;
        }
        if (pos.y < 0.3f || pos.y > 0.7f) {
            return false;
        }
        return true;
    }
    
    /// <returns>The position dlt.</returns>
	private float GetPosDlt(){
		// A delta in screen pixels is applied as local units and clamped to ±25, e.g. a 40 pixel
		// upward drag gives 25.
		float speed = Input.mousePosition.y - inputPos.y;
		if (speed > 25f) {
            speed = 25f;
        } else if (speed < -25f) {
            speed = -25f;
        }
        return speed;
    }

	/// <summary>
	/// Lowers the magnitude of moveSpeed by 1 and clamps at 0 so it never flips sign, e.g. 0.5
	/// becomes 0.
	/// </summary>
	private void SubMoveSpeed() {
        float dir = 0;
		if (moveSpeed > 0f) {
            dir = -1f;
        } else if (moveSpeed < 0f) {
            dir = 1f;
        }
		moveSpeed += dir;
        if (dir < 0f){
			if (moveSpeed < 0f) {
                moveSpeed = 0f;
            }
        } else if (dir > 0f){
			if (moveSpeed > 0f) {
                moveSpeed = 0f;
            }
            
        }
    }
}
