/*
 * Shows a row of up to four command icons separated by arrows, built from a list of Attack and
 * SpecialAttack commands. StackCommandData appends to an internal history and redraws it, while
 * UpDateCommandData redraws a list passed in from outside. Each redraw destroys the icons created
 * before and instantiates new ones under the slot objects. ResetViewCommandList plays the hide
 * animation and then clears both the icons and the history.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 俺のぷちコンボマン.
/// </summary>
public class CommandInfoController : MonoBehaviour 
{
    [SerializeField]
    protected GameObject CommandInfoObject;

    [SerializeField]
    protected GameObject[] SkillCommandIcons = null;

    [SerializeField]
    protected GameObject[] CommandPrace = null; //攻撃か必殺技がはいる
    /// <summary>
    /// Arrow k sits between slot k and slot k+1, and it is shown just before slot k+1 is filled.
    /// </summary>
    [SerializeField]
    protected GameObject[] ArrawObjects = null;

    /// <summary>
    /// 表示コマンドオブジェクト.
    /// </summary>
    [SerializeField]
    List<GameObject> viewCommandObj = new List<GameObject>();

    /// <summary>
    /// History used by StackCommandData; UpDateCommandData does not write to it.
    /// </summary>
    List<Command> inputCmdData = new List<Command>();

    public virtual void Start () 
    {

    }

    void Update()
    {
    }

    public void SetCmdInfoActive(bool isActive)
    {
        CommandInfoObject.SetActive(isActive);
    }

    /// <summary>
    /// 実行したコマンドアイコン一覧を表示.
    /// </summary>
    /// <param name="command">コマンド.</param>
    public void StackCommandData(Command command)
    {
        // A fifth command clears the history first, so after four entries the row restarts with
        // only the new command.
        if (inputCmdData.Count >= 4) {
            inputCmdData.Clear();
        }
        inputCmdData.Add (command);

        ResetViewCommandInfo ();
        SetCommandData (inputCmdData);
    }

    public void UpDateCommandData(IList<Command> command)
    {
        Animator anim = CommandInfoObject.GetComponent<Animator>();
        // Cancels a pending hide so that its delayed reset cannot wipe the icons drawn here.
        StopCoroutine("ResetViewCommandCoroutine");
        anim.SetBool("CmndFlag",true);
        ResetViewCommandInfo();
        SetCommandData(command);
    }


    /// <summary>
    /// 終了リクエスト.
    /// </summary>
    public void ResetViewCommandList()
    {
        // A coroutine cannot be started on an inactive object, so the request is dropped. Stopping
        // and starting again restarts the 0.2 s delay.
        if( gameObject.GetActive() == false )
        {
            return;
        }
        StopCoroutine("ResetViewCommandCoroutine");
        StartCoroutine ("ResetViewCommandCoroutine");
    }

    /// <summary>
    /// 終了アニメ.
    /// </summary>
    /// <returns></returns>
    IEnumerator ResetViewCommandCoroutine()
    {
        Animator anim = CommandInfoObject.GetComponent<Animator>();
        anim.SetBool("CmndFlag",false);
        yield return new WaitForSeconds(0.2f);
        ResetAllCommandInfo ();
    }

    /// <summary>
    /// 受け取ったコマンド情報を画面上に反映
    /// </summary>
    /// <param name="command"> コマンド配列 </param>
    protected void SetCommandData(IList<Command> command)
    {
        int i = 0;
        for(int x = 0 ; x < command.Count ; x++)
        {
            // 初回以降に表示 
            if(i > 0 && i < 4)
            {
                ArrawObjects[i-1].SetActive(true);
            }
            // Commands beyond the last slot are dropped.
            if(CommandPrace.Length <= i)
            {
                return;
            }
            if(CommandPrace[i].GetActive() == false)
            {
                CommandPrace[i].SetActive(true);
            }
            // Commands other than Attack and SpecialAttack leave their slot shown but empty, and
            // they still use up a position.
            if(command[x] == Command.Attack)
            {
                CreateCommandIcon(0,CommandPrace[i].transform);
            }
            else if(command[x] == Command.SpecialAttack)
            {
                CreateCommandIcon(1,CommandPrace[i].transform);
            }
            i++;
        }
    }

    /// <summary>
    /// スキルの情報を画面上に反映
    /// </summary>
    /// <param name="skill"> スキル </param>
    protected void SetCommandData(Battle.Skill skill)
    {
        SetCommandData (skill.Command);
    }

    /// <summary>
    /// 全データリセット.
    /// </summary>
    public void ResetAllCommandInfo()
    {
        ResetViewCommandInfo ();
        inputCmdData.Clear ();
    }

    /// <summary>
    /// 表示フラグをリセット.
    /// </summary>
    void ResetViewCommandInfo()
    {
        for(int x = 0 ; x < ArrawObjects.Length ; x++)
        {
            ArrawObjects[x].SetActive(false);
        }

        for(int x = 0 ; x < viewCommandObj.Count ; x++)
        {
            // Only icons created through CreateCommandIcon are destroyed here, because it records
            // them in viewCommandObj.
            GameObject.Destroy(viewCommandObj[x]);
        }
        for(int x = 0 ; x < CommandPrace.Length ; x++)
        {
            CommandPrace[x].SetActive(false);
        }
        viewCommandObj.Clear();
    }

    /// <summary>
    /// コマンドアイコンインスタンス化.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="parent"> 生成場所 </param>
    /// <returns></returns>
    protected GameObject CreateCommandIcon(int index, Transform parent)
    {
        GameObject createObj = GameObject.Instantiate(SkillCommandIcons[index]);
        // SetParent keeps the world position by default, so the local position and scale are reset
        // afterwards to place the icon at the slot's origin at normal size.
        createObj.transform.SetParent(parent);
        RectTransform rt = createObj.GetComponent<RectTransform>();
        rt.localPosition = Vector3.zero;
        rt.localScale    = Vector3.one;
        viewCommandObj.Add (createObj);
        return createObj;
    }

    public void DebugCmdReset()
    {
        // Restarting by name gives every call a fresh 1 second delay before the hide.
        StopCoroutine("DebugCmdResetCoroutine");
        StartCoroutine ("DebugCmdResetCoroutine");
    }

    public IEnumerator DebugCmdResetCoroutine()
    {
        yield return new WaitForSeconds(1.0f);
        ResetViewCommandList();
    }
}
