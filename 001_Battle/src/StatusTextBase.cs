/*
 * Fills one row of a status bonus list with a status name, value, unit and icon. statusType
 * indexes statusTypeArray directly, so it must be 0 through 6.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusTextBase : MonoBehaviour
{
    //ステータスの名称
    [SerializeField]
    Text statusNameText = null;
    //ステータスの値
    [SerializeField]
    Text valueText = null;
    //ステータスの単位
    [SerializeField]
    Text unitText = null;
    //アイコン用のイメージ
    [SerializeField]
    Image iconImg = null;

    //ステータスのタイプ配列
    string[] statusTypeArray = new string[]
    {
        "なし",
        "スタミナ+",
        "体力+",
        "攻撃力+",
        "素早さ+",
        "BREAK値+",
        "クールダウン-"
    };

    /// <summary>
    /// 値をセットする
    /// </summary>
    /// <param name="statusType">ステータスのタイプ</param>
    /// <param name="value">ステータスの値</param>
    public void Init(int statusType, int value, Sprite icon)
    {
        statusNameText.text = statusTypeArray[statusType];
        valueText.text = value.ToString();
        // Type 1 shows no unit and every other type shows %, so a value of 10 on type 3 reads as
        // 10 and %.
        unitText.text = statusType == 1 ? string.Empty : "%";
        iconImg.sprite = icon;
    }
}
