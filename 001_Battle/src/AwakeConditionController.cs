/*
 * Shows one awakening unlock condition as a row and reports whether it is met. The caller fills
 * the public fields for the condition type, what is required and what is current, and then calls
 * Init, which writes the label, compares required with current, and shows the check mark or red
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

//覚醒解放条件のボタン
//各種条件を確認して、条件を満たしているかどうかで
//OK判定か、NO判定にします
public class AwakeConditionController : MonoBehaviour
{
    public GameObject check;

    public Text Text;

    [System.NonSerialized]
    public int type;    //条件タイプ
    [System.NonSerialized]
    public int needLv;  //要求レベル
    [System.NonSerialized]
    public int nowLv;   //現在のレベル
    [System.NonSerialized]
    public int needTotalRank;   //切替スキル全体の要求ランク
    [System.NonSerialized]
    public int nowTotalRank;    //切替スキル全体の現在ランク
    [System.NonSerialized]
    public string skillName;    //切替スキルのスキル名
    [System.NonSerialized]
    public int commandIndex;    //切替スキルのコマンド番号
    [System.NonSerialized]
    public int skillIndex;      //切替スキルのスキル番号
    [System.NonSerialized]
    public int needSkillRank;   //切替スキルの要求ランク
    [System.NonSerialized]
    public int nowSkillRank;    //切替スキルの現在ランク

    //実データを参照して条件達成の判定
    //完了フラグをtrueで返す
    public bool Init()
    {
        int now = 0;
        int need = 0;

        switch (type)
        {
            case 0:
                {
                    //レベル条件

                    Text.text = "Lv" + needLv.ToString() + (needLv < 200 ? "以上" : string.Empty);

                    now = nowLv;
                    need = needLv;
                }
                break;
            case 1:
                {
                    //切替スキルアップグレード回数

                    Text.text = "スキルアップグレード" + needTotalRank.ToString() + "回以上";

                    now = nowTotalRank;
                    need = needTotalRank;
                }
                break;
            case 2:
                {
                    //切替スキルランク

                    string skntn = commandIndex < 3 ? "攻撃" + commandIndex : "必殺" + (commandIndex - 3);
                    if (skillIndex != 0) skntn += "覚醒";

                    // The "or above" suffix is left off from required rank 4 upward.
                    Text.text = skntn + "スキルLv" + needSkillRank.ToString() + (needSkillRank < 4 ? "以上" : string.Empty);

                    now = nowSkillRank;
                    need = needSkillRank;
                }
                break;
        }

        // A type other than 0 to 2 leaves both values at 0, so the condition reports as met.
        bool ok = false;

        if (need <= now)
        {
            check.SetActive(true);
            ok = true;
        }
        else
        {
            check.SetActive(false);
            // Unmet conditions get red text; the colour is not reset when a later Init call
            // passes.
            Text.color = new Color(255, 0, 0);
        }

        return ok;
    }
}
