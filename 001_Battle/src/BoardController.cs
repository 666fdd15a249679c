/*
 * Pans a job-craft board by moving its root object rather than the camera, and zooms by setting
 * the orthographic size of a scale camera. Each frame, Update turns mouse drags into Slide calls.
 * After release it keeps feeding Slide a shrinking copy of the last speed, which gives inertia.
 * Slide clamps each step, and CheckPosition then pushes the board back so the world origin stays
 * inside the box of four edge icons. Focus requests compute a target from icon positions in
 * GetMovePos and clamp it with CheckPosition(Vector3), then either jump there (MoveStartJobPos) or
 * ease there over several frames (TargetSlide); the z of each target carries the camera size
 * rather than a depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Most methods read the JobcraftObject and JobcraftDataManager singletons on demand, so both must
/// exist before dragging or any focus call starts.
/// </summary>
public class BoardController : MonoBehaviourCustom
{

    /// <summary>
    /// Last step that Slide actually applied, after clamping. Update replays it with decay after
    /// the mouse is released, and it is reset to zero when a step falls below length 1.
    /// </summary>
    private Vector2 preSpeed;
    /// <summary>
    /// Sentinel meaning no drag or inertia is active; Update compares inputPos against it.
    /// </summary>
    private Vector3 offPos = new Vector3(9999, 9999, 9999);
    /// <summary>
    /// Mouse position from the previous held frame, or offPos when idle, so the first pressed frame
    /// has no delta to apply.
    /// </summary>
    private Vector3 inputPos = new Vector3(9999, 9999, 9999);

    private float scale = 1; //Unity의 스크린 좌표가 컨버스의 크기까지는 반영해주지 않으므로 Canvas스케일을 가져와 계산해준다.
    /// <summary>
    /// Upper bound on the length of one Slide step, in world units per frame.
    /// </summary>
    private float maxSpeedLen = 5;

    /// <summary>
    /// Duration in seconds of the animated focus coroutines. Their frame count is this times
    /// Application.targetFrameRate, so 60 fps gives 12 frames.
    /// </summary>
    private float focusTime = 0.2f;
    /// <summary>
    /// Added to a measured span to turn it into an orthographic camera size.
    /// </summary>
    private float camDis = 2;
    /// <summary>
    /// Upward offset added to both ends of a span wider than 5 units, which raises the framed
    /// midpoint by 2.5.
    /// </summary>
    private Vector3 adjustPos = new Vector3(0f, 2.5f, 0f);

    // Use this for initialization
    void Start()
    {
        // Only the x component is read, and Update multiplies both drag axes by it.
        scale = Singleton<GameUIManager>.Instance.Canvas.transform.localScale.x;
    }

    public void InitSlide(Vector2 dltVec)
    {
        // Moves the board by the delta with no bounds check; MoveStartJobPos clamps its target
        // through CheckPosition(Vector3) before calling this.
        SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position += (Vector3)dltVec;
    }

    /// <summary>
    /// Single-open-icon case: frames obj alone at a fixed camera size of 3 + camDis = 5. startObj
    /// is appended to ObjList if absent, which changes the caller's list, but the returned position
    /// depends only on obj.
    /// </summary>
    private Vector3 GetHalfPosition(GameObject startObj, GameObject obj, List<GameObject> ObjList)
    {
        if (ObjList.Contains(startObj) == false)
        {
            ObjList.Add(startObj);
        }

        float maxDis = 3f;
        Vector3 maxPos = new Vector3();
        maxPos = obj.transform.position;

        maxPos.z = maxDis + camDis;

        return maxPos;
    }

    /// <summary>
    /// Frames the two farthest-apart objects. Every ordered pair is checked and the largest
    /// distance wins, with ties keeping the first pair found. Example: icons at (0,0) and (6,0) are
    /// 6 apart, which is over 5, so both rise by adjustPos and the result is (3, 2.5, 8). With zero
    /// or one object no distance exceeds 0, so the result is (0, 0, camDis).
    /// </summary>
    private Vector3 GetHalfPosition(GameObject startObj, List<GameObject> ObjList)
    {
        float maxDis = 0;
        Vector3 maxPos = new Vector3();

        for (int i = 0; i < ObjList.Count; i++)
        {
            for (int j = 0; j < ObjList.Count; j++)
            {
                float dis = Vector3.Distance(ObjList[i].transform.position, ObjList[j].transform.position);
                if (maxDis < dis)
                {
                    Vector3 pos1 = ObjList[i].transform.position;
                    Vector3 pos2 = ObjList[j].transform.position;

                    if (dis > 5f)
                    {
                        pos1 += adjustPos;
                        pos2 += adjustPos;
                    }

                    maxPos = (pos1 + pos2) / 2;
                    maxDis = dis;
                }

            }
        }

        // The midpoint's z is overwritten here; callers read it as a camera size, not as a depth.
        maxPos.z = maxDis + camDis;

        return maxPos;


    }

    /// <summary>
    /// Returns the point and camera size that frame the jobs which selectJob can open.
    /// </summary>
    private Vector3 GetMovePos(int selectJob)
    {
        List<GameObject> iconObjList = new List<GameObject>();
        List<GameObject> openObjList = new List<GameObject>();


        // Takes the first entry whose startType matches. First throws InvalidOperationException
        // when nothing matches, so selectJob must be a start type present in the dictionary.
        GameObject startObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.Where(x => x.Value.startType == selectJob)
            .First(x => true).Value.iconObj;

        foreach (CraftJobData data in SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.Values)
        {
            // Only jobs listing selectJob in canOpenJobTypeList count. Status 0 or 1 goes to
            // iconObjList, status 2 to openObjList, and any other status is skipped.
            if (data.canOpenJobTypeList.Contains(selectJob))
            {
                if (data.status == 1 || data.status == 0)
                {
                    iconObjList.Add(data.iconObj);
                }
                else if (data.status == 2)
                {
                    openObjList.Add(data.iconObj);
                }
            }
        }

        Vector3 movePos = new Vector3();
        // With no status-2 icon, frame all status 0/1 icons. With exactly one, centre on it at
        // size 5. With several, frame only the status-2 icons.
        if (openObjList.Count == 0)
        {
            movePos = GetHalfPosition(startObj, iconObjList);
        }
        else if (openObjList.Count == 1)
        {
            movePos = GetHalfPosition(startObj, openObjList[0], iconObjList);
        }
        else
        {
            movePos = GetHalfPosition(startObj, openObjList);
        }

        return movePos;
    }

    /// <summary>
    /// Alternative framing built from the extreme icons around the start icon. Unlike GetMovePos,
    /// it can move the board and camera itself.
    /// </summary>
    private Vector3 GetMovePosOld(int selectJob)
    {
        GameObject startObj = null;
        
        List<GameObject> iconObjList = new List<GameObject>();
        List<GameObject> locObjList = new List<GameObject>();
        List<GameObject> openObjList = new List<GameObject>();

        foreach (CraftJobData data in SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.Values)
        {            
            if (data.canOpenJobTypeList.Contains(selectJob))
            {
                //jobType포함된 범위 다 구함.
                iconObjList.Add(data.iconObj);
                //포함된 범위중에 activeIcon만 날림.
                if (data.status == 1  || data.status == 0)
                {
                    locObjList.Add(data.iconObj);
                }
                //포함된 범위중에 오픈된 것들 날림.
                else if (data.status == 2)
                {
                    openObjList.Add(data.iconObj);
                }
            }
        }

        startObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.Where(x => x.Value.startType == selectJob)
            .First(x => true).Value.iconObj;

        // With fewer than two matching jobs, the board is moved at once so that startObj sits at
        // the origin and the camera is set to size 5. The method then returns zero, so the caller
        // also receives a z of 0.
        if (iconObjList.Count < 2)
        {
            Vector2 dlyVec = (Vector2)(-startObj.transform.position);
            InitSlide(dlyVec);
            SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize = 5f;

            return Vector2.zero;
        }

        GameObject highObj = null;
        GameObject rightObj = null;
        GameObject leftObj = null;

        float fUpDis = 0;
        float fRightDis = 0;
        float fLeftDis = 0;



        GameObject[] objList = new GameObject[4];
        float maxY = float.MinValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float minX = float.MaxValue;

        // Slots 0 to 3 of objList hold the top, bottom, right and left extremes. Open icons are
        // scanned first, then status 0/1 icons, and a later icon takes a slot only if it lies
        // strictly beyond. Coordinates are truncated toward zero by the int cast, so y values of
        // 2.1 and 2.9 tie and the earlier icon keeps the slot.
        for (int i = 0; i < openObjList.Count; i++)
        {
            if (openObjList[i] == null)
            {
                continue;
            }

            if (maxY < (int)openObjList[i].transform.position.y)
            {
                maxY = (int)openObjList[i].transform.position.y;
                objList[0] = openObjList[i];
            }
            if (minY > (int)openObjList[i].transform.position.y)
            {
                minY = (int)openObjList[i].transform.position.y;
                objList[1] = openObjList[i];

            }
            if (maxX < (int)openObjList[i].transform.position.x)
            {
                maxX = (int)openObjList[i].transform.position.x;
                objList[2] = openObjList[i];

            }
            if (minX > (int)openObjList[i].transform.position.x)
            {
                minX = (int)openObjList[i].transform.position.x;
                objList[3] = openObjList[i];
            }
        }

        for (int i = 0; i < locObjList.Count; i++)
        {


            if (maxY < (int)locObjList[i].transform.position.y)
            {

                maxY = (int)locObjList[i].transform.position.y;
                objList[0] = locObjList[i];
            }
            if (minY > (int)locObjList[i].transform.position.y)
            {
                minY = (int)locObjList[i].transform.position.y;
                objList[1] = locObjList[i];
            }
            if (maxX < (int)locObjList[i].transform.position.x)
            {
                maxX = (int)locObjList[i].transform.position.x;
                objList[2] = locObjList[i];
            }
            if (minX > (int)locObjList[i].transform.position.x)
            {
                minX = (int)locObjList[i].transform.position.x;
                objList[3] = locObjList[i];
            }
        }

        // fUpDis becomes the largest 2D distance from startObj to the four extremes. fLeftDis and
        // fRightDis stay 0, so fUpDis alone sets the camera size below.
        for (int i = 0; i < 4; i++)
        {
            float fDis = Vector2.Distance(startObj.transform.position, objList[i].transform.position);
            if (fUpDis < fDis)
            {
                fUpDis = fDis;
            }
        }

        // Picks three points. The first is the top icon. The second is the rightmost, or the
        // bottom if the rightmost is also the top. The third is the leftmost, or, if that is also
        // the top, whichever of bottom or rightmost was not used. Null picks fall back to the top
        // icon and to startObj.
        highObj = objList[0];
        rightObj = highObj == objList[2] ? objList[1] : objList[2];
        leftObj = highObj == objList[3] ? rightObj == objList[1] ? objList[2] : objList[1] : objList[3];

        if (rightObj == null)
        {
            rightObj = highObj;
        }
        if (leftObj == null)
        {
            leftObj = startObj;
        }

        Vector2 centerPos = leftObj.transform.position;

        Vector2 firstPos = highObj.transform.position;
        Vector2 secondPos = rightObj.transform.position;

        // dltK is a ratio of two products of coordinate differences of the three points. When dlt2
        // is 0, dltK is set to 0, which avoids dividing by zero and leaves the plain midpoint.
        float dlt1 = (secondPos.x - firstPos.x) * (secondPos.x - centerPos.x) - (centerPos.y - secondPos.y) * (secondPos.y - firstPos.y);
        float dlt2 = (firstPos.y - centerPos.y) * (secondPos.x - centerPos.x) - (centerPos.y - secondPos.y) * (centerPos.x - firstPos.x);
        float dltK = dlt2 == 0 ? 0 : dlt1 / dlt2 * 0.5f;

        float test = Mathf.Max(fUpDis, Mathf.Max(fLeftDis, fRightDis));

        // x is the midpoint of the left and top icons, shifted by dltK times their y difference; y
        // is their plain midpoint. z is the largest start distance plus 2.
        float xPos = (centerPos.x + firstPos.x) / 2 + (dltK * (firstPos.y - centerPos.y));
        float yPos = (centerPos.y + firstPos.y) / 2;


        Vector3 movePos = new Vector3(xPos, yPos, test + 2);

        return movePos;
    }

    /// <summary>
    /// Jumps the view to the jobs of selectJob without animation; job 0 is treated as job 1.
    /// </summary>
    public void MoveStartJobPos(int selectJob)
    {
        if(selectJob == 0)
        {
            selectJob = 1;
        }

        Vector3 movePos = GetMovePos(selectJob);
        movePos = CheckPosition(movePos);
        // The board moves by minus the target, so the target point lands at the world origin.
        Vector2 dlyVec = (Vector2)(-movePos);
        InitSlide(dlyVec);

        float camSize = movePos.z;
        // The size is floored at 5 but, unlike in TargetSlide, not capped at maxCamSize.
        SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize = camSize < 5f ? 5f : camSize;

        
    }

    /// <summary>
    /// Pans and zooms to the same target as MoveStartJobPos over focusTime. Each step moves the
    /// board by movePos divided by the frame count, so after dltFrame steps the target sits at the
    /// origin. Example: a target of (3,6) over 12 frames moves the board by (-0.25,-0.5) per frame.
    /// </summary>
    public IEnumerator TargetSlide(int selectJob)
    {
        int dltFrame = (int)(Application.targetFrameRate * focusTime);
        int frame = 0;

        Vector3 movePos = GetMovePos(selectJob);
        movePos = CheckPosition(movePos);
        // The position is captured once and written back every frame, so any other board movement
        // during the animation is overwritten.
        Vector3 nowPos = SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position;

        
        Vector2 moveVec = ((Vector2)movePos - Vector2.zero) / dltFrame;
        
        // The camera target is clamped to [5, maxCamSize] and then reached linearly from the
        // current size.
        if(movePos.z < 5)
        {
            movePos.z = 5;
        }
        else if(movePos.z > SingletonMonoBehaviour<JobcraftDataManager>.Instance.maxCamSize)
        {
            movePos.z = SingletonMonoBehaviour<JobcraftDataManager>.Instance.maxCamSize;
        }
        
        float camSizeDlt = (movePos.z - SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize) / dltFrame;
        while (frame < dltFrame)
        {
            // Waits one frame before each step, so the first visible change appears on the next
            // frame.
            yield return 0;

            nowPos -= (Vector3)moveVec;

            SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position = nowPos;
            SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize += camSizeDlt;

            frame++;
        }
    }

    /// <summary>
    /// Centres the icon stored under index and zooms toward size 7 over focusTime. index must be a
    /// key of craftJobDataDic, or the indexer throws KeyNotFoundException. This target is not
    /// passed through CheckPosition.
    /// </summary>
    public IEnumerator FocusReleaseIcon(int index)
    {
        int dltFrame = (int)(Application.targetFrameRate * focusTime);
        int frame = 0;

        Vector3 movePos = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[index].iconObj.transform.position;
        Vector3 nowPos = SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position;


        Vector2 moveVec = ((Vector2)movePos - Vector2.zero) / dltFrame;

        float camSizeDlt = (7 - SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize) / dltFrame;
        while (frame < dltFrame)
        {
            yield return 0;

            nowPos -= (Vector3)moveVec;

            SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position = nowPos;
            SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize += camSizeDlt;
            // Once the size reaches minCamSize it is pinned there and the loop ends, which also
            // ends the pan before the icon reaches the origin.
            if (SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize <= SingletonMonoBehaviour<JobcraftDataManager>.Instance.minCamSize)
            {
                SingletonMonoBehaviour<JobcraftObject>.Instance.scaleCamera.orthographicSize = SingletonMonoBehaviour<JobcraftDataManager>.Instance.minCamSize;
                break;
            }


            frame++;
        }
    }

    
    /// <summary>
    /// Applies one drag or inertia step. The length is measured before clamping, so a step longer
    /// than maxSpeedLen is scaled down to 5 but still moves. A step shorter than 1 ends inertia by
    /// resetting inputPos and preSpeed.
    /// </summary>
    public void Slide(Vector2 speed)
    {
        

        var len = Mathf.Sqrt(speed.x * speed.x + speed.y * speed.y);
        if (len > maxSpeedLen) //최대 속도
            speed = speed.normalized * maxSpeedLen;
        if (len < 1) //최소 속도 => 멈춤
        {
            inputPos = offPos;
            preSpeed = Vector2.zero;
            return;
        }

        // After moving, CheckPosition pulls the board back inside its limits. preSpeed stores the
        // clamped speed, not the corrected movement.
        SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position += (Vector3)speed;
        CheckPosition();
        preSpeed = speed;
    }


    void Update()
    {
        // While the button is held, the press frame only records the position, and later frames
        // slide by the mouse delta times the canvas scale. Holding still gives a zero delta, which
        // Slide treats as a stop, so releasing after a pause does not fling the board.
        if (Input.GetMouseButton(0))
        {
            if (inputPos != offPos && !Input.GetMouseButtonDown(0))
            {
                Slide((Vector2)(Input.mousePosition - inputPos) * scale);
            }
            inputPos = Input.mousePosition;
        }
        else
        {
            // After release, each frame slides by preSpeed shortened by 0.5 in length. Example: a
            // last speed of (4,0) gives steps of 3.5, 3, 2.5, 2, 1.5 and 1; then 0.5 falls under 1
            // and inertia stops.
            if (inputPos != offPos)
            {
                Slide(preSpeed - preSpeed.normalized / 2);
            }
        }
    }

    /// <summary>
    /// Keeps the world origin inside the rectangle spanned by the four edge icons named by
    /// highObjKey, lowObjKey, rightObjKey and leftObjKey. A missing key skips that side.
    /// </summary>
    private void CheckPosition()
    {
        GameObject topObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey))
        {
            topObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey].iconObj;
        }

        GameObject lowObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey))
        {
            lowObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey].iconObj;
        }


        GameObject rightObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey))
        {
            rightObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey].iconObj;
        }

        GameObject leftObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey))
        {
            leftObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey].iconObj;
        }

        // Each term is how far the origin has crossed one side: the top icon below 0, the low icon
        // above 0, the right icon left of 0, or the left icon right of 0. Subtracting the sum
        // shifts the board so that icon returns to the origin line; a top icon at y = -1.5 moves
        // the board up by 1.5.
        Vector2 checkVec = Vector2.zero;
        if (topObj != null)
        {
            if (topObj.transform.position.y < 0f)
            {
                checkVec += new Vector2(0f, topObj.transform.position.y);
            }

        }

        if (lowObj != null)
        {
            if (lowObj.transform.position.y > 0f)
            {
                checkVec += new Vector2(0f, lowObj.transform.position.y);
            }

        }

        if (rightObj != null)
        {
            if (rightObj.transform.position.x < 0f)
            {
                checkVec += new Vector2(rightObj.transform.position.x, 0f);
            }
        }

        if (leftObj != null)
        {
            if (leftObj.transform.position.x > 0f)
            {
                checkVec += new Vector2(leftObj.transform.position.x, 0f);
            }
        }


        SingletonMonoBehaviour<JobcraftObject>.Instance.BoardObjRoot.transform.position -= (Vector3)checkVec;
    }

    /// <summary>
    /// Applies the same limits to a target point instead of the board. The point is moved back onto
    /// any edge icon it has passed, using the icons' current world positions. Example: a top icon
    /// at y = 3 and vec.y = 4 give a term of -1, so vec.y becomes 3.
    /// </summary>
    Vector3 CheckPosition(Vector3 vec)
    {
        GameObject topObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey))
        {
            topObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.highObjKey].iconObj;
        }

        GameObject lowObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey))
        {
            lowObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.lowObjKey].iconObj;
        }


        GameObject rightObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey))
        {
            rightObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.rightObjKey].iconObj;
        }

        GameObject leftObj = null;
        if (SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic.ContainsKey(
             SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey))
        {
            leftObj = SingletonMonoBehaviour<JobcraftDataManager>.Instance.craftJobDataDic[
                SingletonMonoBehaviour<JobcraftDataManager>.Instance.leftObjKey].iconObj;
        }

        Vector2 checkVec = Vector2.zero;
        if (topObj != null)
        {
            if ((topObj.transform.position.y - vec.y) < 0f)
            {
                checkVec += new Vector2(0f, topObj.transform.position.y - vec.y);
            }

        }

        if (lowObj != null)
        {
            if ((lowObj.transform.position.y - vec.y) > 0f)
            {
                checkVec += new Vector2(0f, lowObj.transform.position.y - vec.y);
            }

        }

        if (rightObj != null)
        {
            if ((rightObj.transform.position.x - vec.x) < 0f)
            {
                checkVec += new Vector2(rightObj.transform.position.x - vec.x, 0f);
            }
        }

        if (leftObj != null)
        {
            if ((leftObj.transform.position.x - vec.x) > 0f)
            {
                checkVec += new Vector2(leftObj.transform.position.x - vec.x, 0f);
            }
        }

        // checkVec becomes a Vector3 with z = 0, so the camera size carried in z is kept.
        vec += (Vector3)checkVec;
        return vec;
    }

}
