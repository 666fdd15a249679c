/*
 * Runs the scenario commands that move, scale and rotate things in an adventure scene, and scrolls
 * the three-layer background. Each public command reads its own parameters straight out of the
 * shared scenario text through AdventureController's cursor, hands the values to a camera
 * coroutine or to the controller of a character or effect, and then waits while its matching busy
 * flag stays true. The flags are public fields, so a wait ends when the work clears them or when
 * the script passed wait=0. The background scroll is a separate coroutine, started by name in
 * MoveBg and stopped by name in StopBg, that moves nine layer objects every fixed step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Adventure;

public class AdventureMoveController : MonoBehaviourCustom 
{
    /// <summary>
    /// Each of these busy flags belongs to one command and is set true when the command starts. The
    /// command's coroutine then yields every frame until the flag is false again, so clearing it
    /// from outside releases the waiting script. ScaleChara uses isScaleCharaTex, and isScaleChara
    /// belongs to ScaleMiniChara.
    /// </summary>
    public bool isMoveCamera;
    public bool isMoveImageChara;
    public bool isMoveMiniChara;
    public bool isMoveEffect;
    public bool isScaleChara;
    public bool isScaleEffect;
    public bool isScaleCharaTex;
    public bool isRotChara;
    public bool isRotEffect;
    public bool isZoomCamera;

	/// <summary>
	/// References to the background pieces, indexed [panel, layer]. The panel index picks one of
	/// the three AllBg objects and the layer index picks near01, middle01 or far01.
	/// </summary>
	private GameObject[,] DistanceBgs = new GameObject[3, 3];
	/// <summary>
	/// Layer objects of the incoming backgrounds from NewBgList, with the same [panel, layer]
	/// layout. MoveBgCoroutine copies the current positions onto them every step, and
	/// SetDistanceBgs promotes them to the current set.
	/// </summary>
	private GameObject[,] NewDistanceBgs = new GameObject[3, 3];

    /// <summary>
    /// Holds the running camera move so that a new MoveCamera can stop it and the two moves do not
    /// both drive the camera transform.
    /// </summary>
    IEnumerator CameraCoroutine;

	/// <summary>
	/// Only the stored references are cleared here; the background GameObjects themselves are not
	/// destroyed by this class.
	/// </summary>
	private void OnDestroy()
	{
		DestroyDistance();
	}

    /// <summary>
    /// Parses ",key=value" pairs up to ']' and then glides the camera to (x, y). Defaults are the
    /// origin, 200 ms and ease 0. Unknown keys are ignored.
    /// </summary>
    public IEnumerator MoveCamera()
    {
		// The cursor steps back one character before the scan, so a ',' or ']' sitting just before
		// the caller's position is seen by the loop.
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        float x = 0, y = 0;
        float time = 200;
        int ease = 0;
        isMoveCamera = true;
        // The scan stops on ']' with the cursor left on it, or at the end of the text if no ']'
        // exists.
        while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length )
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
			// Only a ',' starts a key. Any other character, including the characters of a value
			// the switch did not consume, is skipped one by one by the increment at the bottom.
			if( Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				// Key characters are collected until '=', so keys match exactly and are
				// case-sensitive. A space after the comma makes " x" and sends the pair to the
				// default branch.
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length )
				{
					if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				// The numeric reader is called while the shared cursor rests on the '=' that ended
				// the key.
				switch (param)
				{
					case "x":
						x = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "y":
						y = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
						break;
					// wait=0 clears the busy flag at once, so the script continues while the
					// camera is still moving; any other value keeps the script waiting for
					// CoroutineMoveCamera to finish.
					case "wait":
						int wait = Singleton<AdventureController>.Instance.GetInt();
						if (wait == 0)
						{
							isMoveCamera = false;
						}
						break;
					default:
						break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
        // Stopping the previous move first means the newest command wins; the old coroutine never
        // reaches its own final snap.
        if (CameraCoroutine!=null)
            StopCoroutine(CameraCoroutine);

        CameraCoroutine = CoroutineMoveCamera(x, y, time, ease);
        StartCoroutine(CameraCoroutine);
        // Yields every frame until CoroutineMoveCamera clears isMoveCamera at its end, or until
        // wait=0 has already cleared it.
        while (isMoveCamera)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Eases the camera from its current local position to (x, y), keeping z, over move_time
    /// milliseconds, and then snaps it exactly onto the target.
    /// </summary>
    IEnumerator CoroutineMoveCamera(float x, float y, float move_time, int ease)
    {
		Transform tr =  Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.gameObject.transform;
        // Converts milliseconds to seconds for comparison with Time.deltaTime; for example, the
        // default 200 becomes 0.2 s.
        move_time = move_time / 1000;
		float time = 0;
        Vector3 CurrentPos = tr.localPosition;
        Vector3 toPos = new Vector3(x, y, tr.localPosition.z);
        // Elapsed time is summed from Time.deltaTime while the loop resumes after each fixed
        // update, so the length follows real time rather than a count of steps.
        while (true)
        {
            time += Time.deltaTime;

            // Unity's == reports a destroyed Transform as null, so the loop ends without touching
            // the transform if the camera object is removed during the move.
            if (time >= move_time || tr == null)
                break;

            // GetVecInterpolation receives the elapsed time, the total time, the start and end
            // points and the ease number, and returns the point to place the camera at for this
            // step.
            tr.localPosition = Singleton<AdventureController>.Instance.GetVecInterpolation(time, move_time, CurrentPos, toPos, ease);
            yield return new WaitForFixedUpdate();
        }
        // The flag is cleared even when the camera was destroyed, so a waiting MoveCamera never
        // stalls.
        isMoveCamera = false;
        if (tr == null)
            yield break;

        // The last interpolated step can fall short of the target, so the end position is written
        // directly here.
        tr.localPosition = new Vector3(x, y, tr.localPosition.z);
    }

    // キャラクターを指定した場所へ移動させる処理
    public IEnumerator MoveImageChara()
    {
		// Reads id, x, y, z, time, ease and wait, with the same cursor rules as MoveCamera. The
		// defaults are id 0, the origin and 200 for time.
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
        float x = 0, y = 0, z = 0;
        float time = 200;
        int ease = 0;
        isMoveImageChara = true;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "x":
						x = Singleton<AdventureController>.Instance.GetFloat();
						break;
                    case "y":
						y = Singleton<AdventureController>.Instance.GetFloat();
						break;
                    case "z":
						z = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
						break;
					case "wait":
						int wait = Singleton<AdventureController>.Instance.GetInt();
						if (wait == 0)
						{
							isMoveImageChara = false;
						}
						break;
					default:
						break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

        // The id indexes SetChara directly; the chosen entry is expected to carry an
        // AdventureImageCharaController.
        AdventureImageCharaController ctrlImage = Singleton<AdventureController>.Instance.ctrlData.SetChara[id].GetComponent<AdventureImageCharaController>();
        // This controller is linked only when the character has none yet, so a character keeps the
        // first move controller it was given.
        if (ctrlImage.CtrlMove == null)
            ctrlImage.CtrlMove = this;

        // The current busy flag is passed along with the target, so the character learns whether
        // the script is waiting for it. Within this class nothing clears isMoveImageChara after
        // this call.
        ctrlImage.SetMove(new Vector3(x, y, z), time, ease,isMoveImageChara);
        while (isMoveImageChara)
        {
            yield return 0;
        }
    }

    // ミニキャラクターを指定した場所へ移動させる処理
    public IEnumerator MoveMiniChara( AdventureData.LoadType type )
    {
        // Parses the mini character move. Besides position and timing it reads animation, stance,
        // loop, stop time, flip, shadow and effect options, and passes all of them to SetMove in
        // one call.
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
		float x = 0, y = 0, z = 0;
		float time = 200;
		int ease = 0;
        isMoveMiniChara = true;
        int animFlg = 0;
        int stance = 0;
        bool isLoop = true;
        float stopTime = 0.0f;
        // The flip default of -1 is passed through unchanged when the script gives no flip key.
        int flip = -1;
        bool isMoveShadow = false;
        bool isAnimEffect = true;
        bool isWorldEffect = false;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "x":
						x = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "y":
						y = Singleton<AdventureController>.Instance.GetFloat();
						break;
                    case "z":
                        z = Singleton<AdventureController>.Instance.GetFloat();
                        break;
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
						break;
					case "wait":
                        // Unlike the other commands, this sets the flag in both directions: 0
                        // clears it and any other value sets it back to true.
                        isMoveMiniChara = Singleton<AdventureController>.Instance.GetInt()==0? false : true;
						break;
                    case "anim_flg":
                        animFlg = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "stance":
                        stance = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "loop":
                        isLoop = Singleton<AdventureController>.Instance.GetInt() == 0 ? false : true;
                        break;
                    case "stop_time":
                        stopTime = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "flip":
                        flip = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "move_shadow":
                        // Only the value 1 turns the shadow move on; every other value, including
                        // 2, leaves it off.
                        isMoveShadow = (Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false);
                        break;
                    case "anim_effect_flg":
                        // This flag is inverted: anim_effect_flg=1 turns the animation effect off,
                        // and any other value keeps it on.
                        isAnimEffect = (Singleton<AdventureController>.Instance.GetInt() == 1 ? false : true);
                        break;

                    case "world_effect_flg":
                        // Only the value 1 turns the world effect on; any other value leaves it
                        // off.
                        isWorldEffect = (Singleton<AdventureController>.Instance.GetInt() == 1 ? true : false);
                        break;

                    default:
						break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

        AdventureMiniCharaController ctrlMini = null;
        // The load type chooses the list to index: MINI_CHARA uses SetMiniChara and every other
        // type uses SetEnemy, with the same id.
        if (type == AdventureData.LoadType.MINI_CHARA)
            ctrlMini = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].GetComponent<AdventureMiniCharaController>();
        else
            ctrlMini = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].GetComponent<AdventureMiniCharaController>();

        if (ctrlMini.CtrlMove == null)
            ctrlMini.CtrlMove = this;

        // The argument order must match SetMove exactly. Time comes before ease here, while
        // SetScale and SetRotation take ease before time.
        ctrlMini.SetMove(new Vector3(x, y, z), time, ease , isMoveMiniChara, animFlg, stance, isLoop, stopTime, flip, isMoveShadow , isAnimEffect,isWorldEffect);
		while (isMoveMiniChara)
		{
			yield return 0;
		}

    }

    /// <summary>
    /// Moves an effect object in the same way as a character, with one extra flip key that mirrors
    /// the effect before the move starts.
    /// </summary>
    public IEnumerator MoveEffect()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
        float x = 0, y = 0, z = 0;
        float time = 200;
        int ease = 0;
        isMoveEffect = true;
        int flip = -1;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "x":
                        x = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "y":
                        y = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "z":
                        z = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "ease":
                        ease = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "wait":
                        int wait = Singleton<AdventureController>.Instance.GetInt();
                        if (wait == 0)
                        {
                            isMoveEffect = false;
                        }
                        break;
                    case "flip":
                        flip = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    default:
                        break;
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        // The id indexes SetEffect; the entry is expected to carry an AdventureEffectController.
        AdventureEffectController ctrlEffect = Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].GetComponent<AdventureEffectController>();
        if (ctrlEffect.CtrlMove == null)
            ctrlEffect.CtrlMove = this;
        // flip=1 negates the current x scale rather than setting a fixed sign. Two flipped moves
        // on the same effect therefore restore its original facing, and the default -1 leaves the
        // scale unchanged.
        if(flip==1)
            Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].transform.localScale = new Vector3(Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].transform.localScale.x*-1, Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].transform.localScale.y, Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].transform.localScale.z);
        
        ctrlEffect.SetMove(new Vector3(x, y, z), time, ease , isMoveEffect);
        while (isMoveEffect)
        {
            yield return 0;
        }
    }
    

	/// <summary>
	/// Reads one optional speed key (default 1.0) and restarts background scrolling at that speed.
	/// The call returns at once without waiting.
	/// </summary>
	public void MoveBg()
	{
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        float speed = 1.0f;
		while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length )
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
			if( Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length )
				{
					if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (param)
				{
				case "speed":
                        speed = Singleton<AdventureController>.Instance.GetFloat();
					break;
				default:
					break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

        // Stopping first clears the old layer references and coroutine, so scrolling never runs
        // twice.
        StopBg();
		// The coroutine is started by name so that StopCoroutine with the same name in StopBg can
		// stop it. A coroutine stopped by name must also have been started by name.
		StartCoroutine("MoveBgCoroutine", speed);
	}

	/// <summary>
	/// Drops the cached layer references, stops the scroll coroutine and clears isMoveBg. It is
	/// safe to call when nothing is scrolling.
	/// </summary>
	public void StopBg()
	{
		DestroyDistance();
		StopCoroutine("MoveBgCoroutine");
        Singleton<AdventureController>.Instance.ctrlData.isMoveBg = false;
	}

	/// <summary>
	/// Scrolls the near, middle and far layers at decreasing speeds and wraps them so that the
	/// three panels stay side by side around panel 1.
	/// </summary>
	IEnumerator MoveBgCoroutine(float speed)
	{
        // Scrolling starts as off, and speed 0 leaves it that way, so MoveBg with speed=0 simply
        // stops the background.
        Singleton<AdventureController>.Instance.ctrlData.isMoveBg = false;
        if (speed == 0)
            yield break;
		Singleton<AdventureController>.Instance.ctrlData.isMoveBg = true;
        // The script speed is scaled by defaultMoveBgRate. The middle layer then moves at 40% and
        // the far layer at 20% of that, so with a scaled speed of 10 the steps are 10, 4 and 2 per
        // fixed update.
        speed = speed * Singleton<AdventureController>.Instance.ctrlData.defaultMoveBgRate;
		float midSpeed = speed * 0.4f;
		float farSpeed = speed * 0.2f;
		// With BgWidth 100, limit is 150, half_limit is 50 and var is 300, the full width of the
		// three panels.
		float limit = Singleton<AdventureController>.Instance.ctrlData.BgWidth + Singleton<AdventureController>.Instance.ctrlData.BgWidth / 2;
		float half_limit = Singleton<AdventureController>.Instance.ctrlData.BgWidth / 2;
		float var = Singleton<AdventureController>.Instance.ctrlData.BgWidth * 3;
		float[] DistanceSpeed = new float[3];
		
		for( int a = 0 ; a < 3 ; a++ )
		{
			for (int b = 0; b < 3; b++)
			{
				// Each panel's children are looked up by name. If a child named near01, middle01
				// or far01 is missing, the .gameObject access fails.
				if (b == 0)
					DistanceBgs[a,b] = Singleton<AdventureController>.Instance.ctrlObj.AllBg[a].transform.FindChild("near01").gameObject;
				else if (b == 1)
					DistanceBgs[a,b] = Singleton<AdventureController>.Instance.ctrlObj.AllBg[a].transform.FindChild("middle01").gameObject;
				else 
					DistanceBgs[a,b] = Singleton<AdventureController>.Instance.ctrlObj.AllBg[a].transform.FindChild("far01").gameObject;
			}
			// DistanceSpeed is filled by index 0, 1 and 2 and is later read by layer index, so
			// index 0 is the near speed, index 1 the middle speed and index 2 the far speed.
			if (a == 0)
				DistanceSpeed[a] = speed;
			else if (a == 1)
				DistanceSpeed[a] = midSpeed;
			else if (a == 2)
				DistanceSpeed[a] = farSpeed;
		}

		while (true)
		{
			// While isStopBg is set the layers hold their positions; the loop resumes where it
			// left off when the flag clears.
			while (Singleton<AdventureController>.Instance.ctrlData.isStopBg)
			{
				yield return 0;
			}
			// Only panel 1 of each layer is moved by the speed; panels 0 and 2 are placed relative
			// to it in the next loop.
			for( int a = 0 ; a < 3 ; a++ )
			{
				// A missing panel-1 layer, for example after a swap of backgrounds, promotes the
				// prepared NewDistanceBgs into the current set.
				if (DistanceBgs[1,a] == null)
					SetDistanceBgs();
                // If nothing was prepared, the promotion leaves nulls behind, and scrolling ends
                // here with isMoveBg still true.
                if (DistanceBgs[1,a] == null)
                    yield break;
                // The step is a fixed amount per fixed update and is not multiplied by deltaTime.
                DistanceBgs[1, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + DistanceSpeed[a], DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
				// When a new background is available at this index and not yet cached, its layers
				// are fetched, so the following position copy keeps it aligned.
				if (Singleton<AdventureController>.Instance.ctrlData.NewBgList[a] != null && NewDistanceBgs[1,a] == null)
					SetNewDistanceBgs();
			}
			for( int a = 0 ; a < 3 ; a++ )
			{
				// Past +limit, panel 1 jumps back by the full width and the others follow on its
				// right. With BgWidth 100, x=151 becomes -149, panel 0 is placed at -49 and panel
				// 2 at 51.
				if (DistanceBgs[1, a].transform.localPosition.x > limit)
				{
					DistanceBgs[1, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x - var, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[0, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[2, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth * 2, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
				}
				else if (DistanceBgs[1, a].transform.localPosition.x < -limit)
				{
					DistanceBgs[1, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + var, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[0, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[2, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth * 2, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
				}
				else if (DistanceBgs[1, a].transform.localPosition.x > half_limit)
				{
					DistanceBgs[0, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[2, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth * 2, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
				}
				else if (DistanceBgs[1, a].transform.localPosition.x < -half_limit)
				{
					DistanceBgs[0, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth * 2, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[2, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
				}
				else
				{
					DistanceBgs[0, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x - Singleton<AdventureController>.Instance.ctrlData.BgWidth, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
					DistanceBgs[2, a].transform.localPosition = new Vector3(DistanceBgs[1, a].transform.localPosition.x + Singleton<AdventureController>.Instance.ctrlData.BgWidth, DistanceBgs[1, a].transform.localPosition.y, DistanceBgs[1, a].transform.localPosition.z);
				}

				// The prepared new background copies every position, so it lines up with the old
				// one when it is promoted.
				if (NewDistanceBgs[1,a] != null)
				{
					NewDistanceBgs[0,a].transform.localPosition = DistanceBgs[0,a].transform.localPosition;
					NewDistanceBgs[1,a].transform.localPosition = DistanceBgs[1,a].transform.localPosition;
					NewDistanceBgs[2,a].transform.localPosition = DistanceBgs[2,a].transform.localPosition;
				}
			}
			yield return new WaitForFixedUpdate();
		}
	}

	/// <summary>
	/// Caches the near, middle and far children of each NewBgList entry; it expects all three
	/// entries to be set.
	/// </summary>
	private void SetNewDistanceBgs()
	{
		for (int a = 0; a < 3; a++)
			for (int b = 0; b < 3; b++)
			{
				if (b == 0)
					NewDistanceBgs[a,b] = Singleton<AdventureController>.Instance.ctrlData.NewBgList[a].transform.FindChild("near01").gameObject;
				else if (b == 1)
					NewDistanceBgs[a,b] = Singleton<AdventureController>.Instance.ctrlData.NewBgList[a].transform.FindChild("middle01").gameObject;
				else
					NewDistanceBgs[a,b] = Singleton<AdventureController>.Instance.ctrlData.NewBgList[a].transform.FindChild("far01").gameObject;
			}
	}

	/// <summary>
	/// Promotes the prepared set into the current set and clears the prepared slots, so each
	/// prepared set is used once.
	/// </summary>
	private void SetDistanceBgs()
	{
		for (int a = 0; a < 3; a++)
			for (int b = 0; b < 3; b++)
			{
				DistanceBgs[a,b] = NewDistanceBgs[a,b];
				NewDistanceBgs[a,b] = null;
			}
	}

	/// <summary>
	/// Nulls every reference in both sets. The objects are left in the scene, and the next scroll
	/// fetches them again from AllBg.
	/// </summary>
	private void DestroyDistance()
	{
		for (int a = 0; a < 3; a++)
			for (int b = 0; b < 3; b++)
			{
				DistanceBgs[a,b] = null;
				NewDistanceBgs[a,b] = null;
			}
	}

    /// <summary>
    /// Scales an image character. The defaults are 200 for x and y and 50 for time, and the busy
    /// flag used here is isScaleCharaTex.
    /// </summary>
    public IEnumerator ScaleChara()
    {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
		float x = 200f, y = 200f;
		float time = 50f;
		int ease = 0;
        isScaleCharaTex = true;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
					case "x":
						x = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "y":
						y = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
						break;
					case "wait":
						int wait = Singleton<AdventureController>.Instance.GetInt();
						if (wait == 0)
						{
							isScaleCharaTex = false;
						}
						break;
					default:
						break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

        AdventureImageCharaController ctrlChara = Singleton<AdventureController>.Instance.ctrlData.SetChara[id].GetComponent<AdventureImageCharaController>();
        if (ctrlChara.CtrlMove == null)
            ctrlChara.CtrlMove = this;
        // SetScale takes ease before time, the opposite of SetMove.
        ctrlChara.SetScale(x, y, ease, time);
        while (isScaleCharaTex)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Scales a mini character or an enemy, chosen by load type as in MoveMiniChara, with the same
    /// defaults as ScaleChara and isScaleChara as its flag.
    /// </summary>
    public IEnumerator ScaleMiniChara(AdventureData.LoadType type)
    {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
		float x = 200f, y = 200f;
		float time = 50f;
		int ease = 0;
        isScaleChara = true;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "x":
						x = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "y":
						y = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
						break;
					case "wait":
						int wait = Singleton<AdventureController>.Instance.GetInt();
						if (wait == 0)
						{
							isScaleChara = false;
						}
						break;
					default:
						break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

        AdventureMiniCharaController ctrlMini = null;
        if (type == AdventureData.LoadType.MINI_CHARA)
            ctrlMini = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].GetComponent<AdventureMiniCharaController>();
        else
            ctrlMini = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].GetComponent<AdventureMiniCharaController>();

        if (ctrlMini.CtrlMove == null)
            ctrlMini.CtrlMove = this;

        ctrlMini.SetScale(x, y, ease, time);
        while (isScaleChara)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Scales an effect chosen by id in SetEffect, with the defaults 200, 200 and 50, and waits on
    /// isScaleEffect.
    /// </summary>
    public IEnumerator ScaleEffect()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
        float x = 200f, y = 200f;
        float time = 50f;
        int ease = 0;
        isScaleEffect = true;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "x":
                        x = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "y":
                        y = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "ease":
                        ease = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "wait":
                        int wait = Singleton<AdventureController>.Instance.GetInt();
                        if (wait == 0)
                        {
                            isScaleEffect = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        AdventureEffectController ctrlEffect = Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].GetComponent<AdventureEffectController>();
        if (ctrlEffect.CtrlMove == null)
            ctrlEffect.CtrlMove = this;

        ctrlEffect.SetScale(x, y, ease, time);
        while (isScaleEffect)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Starts a rotation of a mini character or an enemy at the given speed. The speed defaults to
    /// 0 and the time to 50.
    /// </summary>
    public IEnumerator RotationMiniChara(AdventureData.LoadType type)
    {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
		float speed = 0;
		float time = 50f;
		int ease = 0;
        bool isLoop = false;
        isRotChara = true;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
					case "speed":
						speed = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
						break;
					case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
						break;
					// Only loop=1 enables looping; other values leave isLoop false.
					case "loop":
						int loop = Singleton<AdventureController>.Instance.GetInt();
						if (loop == 1)
						{
							isLoop = true;
						}
						break;
					case "wait":
						int wait = Singleton<AdventureController>.Instance.GetInt();
						if (wait == 0)
						{
							isRotChara = false;
						}
						break;
					default:
						break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}

		// A looping rotation never blocks the script, whatever the wait key says, because the flag
		// is cleared before the wait loop.
		if (isLoop)
			isRotChara = false;

        AdventureMiniCharaController ctrlMini = null;
        if (type == AdventureData.LoadType.MINI_CHARA)
            ctrlMini = Singleton<AdventureController>.Instance.ctrlData.SetMiniChara[id].GetComponent<AdventureMiniCharaController>();
        else
            ctrlMini = Singleton<AdventureController>.Instance.ctrlData.SetEnemy[id].GetComponent<AdventureMiniCharaController>();

        if (ctrlMini.CtrlMove == null)
            ctrlMini.CtrlMove = this;
        
        // isLoop goes to SetRotation, so the character controller is told whether to keep
        // spinning.
        ctrlMini.SetRotation(speed, ease, time, isLoop);
        while (isRotChara)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// The effect version of RotationMiniChara: it reads the same keys, follows the same loop rule
    /// and waits on isRotEffect.
    /// </summary>
    public IEnumerator RotationEffect()
    {
        Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
        //パラメータ初期化
        int id = 0;
        float speed = 0;
        float time = 50f;
        int ease = 0;
        bool isLoop = false;
        isRotEffect = true;
        //パラメータ受取
        while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
        {
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
            if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
            {
                string param = string.Empty;
                Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
                {
                    if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
                    param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
                }
                switch (param)
                {
                    case "id":
                        id = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "speed":
                        speed = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "time":
                        time = Singleton<AdventureController>.Instance.GetFloat();
                        break;
                    case "ease":
                        ease = Singleton<AdventureController>.Instance.GetInt();
                        break;
                    case "loop":
                        int loop = Singleton<AdventureController>.Instance.GetInt();
                        if (loop == 1)
                        {
                            isLoop = true;
                        }
                        break;
                    case "wait":
                        int wait = Singleton<AdventureController>.Instance.GetInt();
                        if (wait == 0)
                        {
                            isRotEffect = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
        }

        // Looping effect rotations likewise release the script at once.
        if (isLoop)
            isRotEffect = false;

        AdventureEffectController ctrlEffect = Singleton<AdventureController>.Instance.ctrlData.SetEffect[id].GetComponent<AdventureEffectController>();
        if (ctrlEffect.CtrlMove == null)
            ctrlEffect.CtrlMove = this;

        ctrlEffect.SetRotation(speed, ease, time, isLoop);
        while (isRotEffect)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Reads size, x, y, time, ease and wait, then eases the orthographic camera's size and
    /// position together. The defaults are size 3, the origin and 200 ms.
    /// </summary>
    public IEnumerator ZoomCamera()
    {
		Singleton<AdventureController>.Instance.ctrlData.ScenarioConut--;
		float size = 3, x = 0, y = 0;
		float time = 200;
		int ease = 0;
        isZoomCamera = true;
		while (Singleton<AdventureController>.Instance.ctrlData.ScenarioConut < Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length)
		{
			if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ']')
                break;
			if( Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == ',')
			{
				string param = string.Empty;
				Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				while(Singleton<AdventureController>.Instance.ctrlData.ScenarioConut <Singleton<AdventureController>.Instance.ctrlData.ScenarioText.Length )
				{
					if (Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut] == '=')
                        break;
					param += Singleton<AdventureController>.Instance.ctrlData.ScenarioText[Singleton<AdventureController>.Instance.ctrlData.ScenarioConut];
                    Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
				}
				switch (param)
				{
				case "size":
						size = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "x":
						x = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "y":
						y = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "time":
						time = Singleton<AdventureController>.Instance.GetFloat();
					break;
				case "ease":
						ease = Singleton<AdventureController>.Instance.GetInt();
					break;
				case "wait":
					int wait = Singleton<AdventureController>.Instance.GetInt();
					if (wait == 0)
					{
                        isZoomCamera = false;
					}
					break;
				default:
					break;
				}
			}
            Singleton<AdventureController>.Instance.ctrlData.ScenarioConut++;
		}
        
        var coroutin = CoroutineZoomCamera(size, x, y, time, ease);
        StopCoroutine(coroutin);
        StartCoroutine(coroutin);
        // Yields until CoroutineZoomCamera clears isZoomCamera at its end, or returns at once if
        // wait=0 already cleared it.
        while (isZoomCamera)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Eases the camera's position and orthographicSize together over move_time milliseconds. Both
    /// use the same ease number, so they arrive together, and at the end both are set exactly to
    /// the target.
    /// </summary>
    IEnumerator CoroutineZoomCamera(float size, float x, float y, float move_time, int ease)
    {
        Transform tr = Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.gameObject.transform;
        move_time = move_time / 1000;
        float time = 0;
        Vector3 CurrentPos = tr.localPosition;
        Vector3 toPos = new Vector3(x, y, tr.localPosition.z);
        // The start size is captured once, so each step interpolates from the size at the start of
        // the zoom, not from the previous step.
        float CurrentSize = Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.orthographicSize;
        while (true)
        {
            time += Time.deltaTime;

            if (time >= move_time)
                break;

            tr.localPosition = Singleton<AdventureController>.Instance.GetVecInterpolation(time, move_time, CurrentPos, toPos, ease);
            // GetFloatInterpolation receives the same time, total and ease arguments as the
            // position call, with the start and target sizes.
            Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.orthographicSize = Singleton<AdventureController>.Instance.GetFloatInterpolation(time, move_time, CurrentSize, size, ease);
            yield return new WaitForFixedUpdate();
        }
        // The position and size are snapped to the exact targets before the flag clears, so a
        // waiting ZoomCamera resumes with the final framing already in place.
        tr.localPosition = new Vector3(x, y, tr.localPosition.z);
        Singleton<AdventureController>.Instance.ctrlObj.DynamicCamera.orthographicSize = size;
        isZoomCamera = false;
    }
}
