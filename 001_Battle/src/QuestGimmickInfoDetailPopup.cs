/*
 * Fills one gimmick row of the quest gimmick popup. It looks up the gimmick's master data by
 * GimmickId, spawns an icon under GimmickObj, and writes name, level and description into
 * whichever text fields are assigned. GimmickId, GimmickLv and QuestBreakGimmickIdList must be set
 * before Init, as QuestGimmickInfoPopupController does.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//  クエストギミック情報表示のポップアップ -子-

public class QuestGimmickInfoDetailPopup : MonoBehaviour
{
    public int GimmickId;
    public int GimmickLv;
    public GameObject GimmickObj;
    public Text NameText;
    public Text LvText;
    public Text InfoText;
    public GameObject GimmickIconPre;
    public List<int> QuestBreakGimmickIdList;

    //初期化
    public void Init()
    {
        GimmickDataModel gimmickData = CacheManager.GimmickMasterData[GimmickId.ToString()];
        GameObject obj = Instantiate(GimmickIconPre) as GameObject;

        obj.transform.SetParent(GimmickObj.transform);

        Singleton<GameUIManager>.Instance.InitRectTransform(obj, Vector3.one);
        var gimmickControl = obj.GetComponent<GimmickIconController>();

        // Id and level are assigned before ActiveGimmickIcon and Init are called, so both calls
        // see this row's values.
        gimmickControl.GimmickId = GimmickId;        /** ギミックのID */
        gimmickControl.GimmickLv = GimmickLv;        /** ギミックのレベル */
        gimmickControl.ActiveGimmickIcon();        /** ギミックアイコン表示 */
        gimmickControl.Init();

        if (LvText != null)
            LvText.text = "Lv" + GimmickLv; 
        if (NameText != null)
            NameText.text = gimmickData.gimmick_name;       /** ギミック名 */
        if (InfoText != null)
            InfoText.text = gimmickData.gimmick_comment;     /** ギミック情報 */
        // A null list means no gimmick is shown as broken. GimmickBreak runs after the icon's
        // Init.
        if (QuestBreakGimmickIdList != null && QuestBreakGimmickIdList.Exists(x => x == GimmickId))
        {
            gimmickControl.GimmickBreak();      //ギミックを破った時の表示にする
        }
    }
}
