/*
 * Holds scene references to the record settings, reservation cancel and record end buttons, plus a
 * spare object for parking buttons; it declares fields only.
 */
using UnityEngine;
using UnityEngine.UI;


//--------------------------------------------
// 録画に関連するボタンコントローラー
//--------------------------------------------
public class RecBtnController : MonoBehaviourCustom
{
    public Button RecordSettingBtn;             // 録画設定ボタン
    public Button RecordReservationCancelBtn;   // 録画予約解除ボタン
    public Button RecordEndBtn;                 // 録画終了ボタン

    public GameObject BtnDummy;                 // ボタン退避場所
}
