/*
 * Builds and runs a popup that explains skill icons, filling two scroll lists from the cached
 * element info groups. The effect list takes every entry of group "3". The type list takes groups
 * "1" and "2" as type/element sprites and groups "4" and "5" as debuff/buff icons loaded by
 * coroutine. Start waits a frame, wires the close and back actions, creates both lists, waits
 * another frame, and then sets up scrolling. Closing by either route blocks back input, plays the
 * close animation, waits 0.5 s and destroys the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UniRx;

using UnitDetail;


public class SkillDetailPopupControllerV2 : MonoBehaviour
{
    public Button CloseButton;
    public Animator Anim;    
    public GameObject AtkTypeContent;
    public GameObject AtkEffectContent;
    public GameObject SkillAtkEffectIconBasePre;
    public GameObject SkillAtkTypeIconBasePre;
    public ScrollRect SkillAtkEffectArea;
    public ScrollRect SkillAtkTypeArea;
    public Scrollbar SkillAtkEffectBar;
    public Scrollbar SkillAtkTypeBar;

    /// <summary>
    /// TypeSprite is indexed by a group "1" index minus one, and ElementSprite by a group "2" index
    /// as is.
    /// </summary>
    public Sprite[] TypeSprite = new Sprite[4];
    public Sprite[] ElementSprite = new Sprite[6];

    // Use this for initialization
    IEnumerator Start()
    {
        //Initialize
        yield return 0;

        //Event set
        SetButton();

        //スキル効果説明作成
        CreateSkillAtkEffect();

        //スキル属性説明作成
        CreateSkillAtkType();

        // A frame passes after the entries are added and before the scroll settings below are
        // applied.
        yield return 0;

        SkillAtkEffectArea.inertia = true;
        SkillAtkTypeArea.inertia = true;
        // Both scrollbars are set to value 1 once the lists have been built.
        SkillAtkEffectBar.value = 1f;
        SkillAtkTypeBar.value = 1f;
    }

    private void CreateSkillAtkEffect()
    {
        string comment = string.Empty;

        // Group "3" is read directly by key, and each of its entries becomes one effect row.
        foreach (KeyValuePair<string, ElementInfoDataModel> ElementInfoMaster in CacheManager.ElementInfoMasterData["3"])
        {
            GameObject SkillAtkEffectIconInstance = Instantiate(SkillAtkEffectIconBasePre) as GameObject;   //プレハブのインスタンス化
            SkillAtkEffectIconInstance.transform.SetParent(AtkEffectContent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(SkillAtkEffectIconInstance, Vector3.one);

            comment = ElementInfoMaster.Value.commnet;
            SkillListBaseIconControlle SkillAtkEffectIconInstanceInstanceController = SkillAtkEffectIconInstance.GetComponent<SkillListBaseIconControlle>();

            SkillAtkEffectIconInstanceInstanceController.DetailText.text = comment;

            // The icon loads run as coroutines on this popup, so Unity stops them if the popup is
            // destroyed first.
            StartCoroutine(SkillAtkEffectIconInstanceInstanceController.LoadBaseIcon(ElementInfoMaster.Value.index, SkillListBaseIconControlle.SkillType.SPECIAL));
        }

    }

    private void CreateSkillAtkType()
    {
        string comment = string.Empty;

        // Every group except "3" is visited; keys other than "1", "2", "4" and "5" produce no
        // rows.
        foreach (string elementInfoKey in CacheManager.ElementInfoMasterData.Keys)
        {
            //特殊効果のelement
            if (elementInfoKey == "3")
            {
                continue;
            }

            foreach (KeyValuePair<string, ElementInfoDataModel> ElementInfoMaster in CacheManager.ElementInfoMasterData[elementInfoKey])
            {
                //攻撃種類(斬・撃・打・魔)・属性
                if (elementInfoKey == "1" || elementInfoKey == "2")
                {
                    GameObject SkillAtkTypeIconInstance = Instantiate(SkillAtkTypeIconBasePre) as GameObject;   //プレハブのインスタンス化
                    SkillAtkTypeIconInstance.transform.SetParent(AtkTypeContent.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(SkillAtkTypeIconInstance, Vector3.one);
                    comment = ElementInfoMaster.Value.commnet;

                    SkillListBaseIconControlle SkillAtkTypeIconInstanceController = SkillAtkTypeIconInstance.GetComponent<SkillListBaseIconControlle>();
                    SkillAtkTypeIconInstanceController.DetailText.text = comment;
                    if (elementInfoKey == "1")
                    {
                        SkillAtkTypeIconInstanceController.IconImage.gameObject.SetActive(true);
                        // Group "1" indexes are offset by one, so index 1 uses TypeSprite[0].
                        SkillAtkTypeIconInstanceController.IconImage.sprite = TypeSprite[ElementInfoMaster.Value.index - 1];
                        SkillAtkTypeIconInstanceController.TypeImage.gameObject.SetActive(false);
                    }
                    else if (elementInfoKey == "2")
                    {
                        SkillAtkTypeIconInstanceController.TypeImage.gameObject.SetActive(true);
                        // Group "2" indexes are used directly, so index 0 uses ElementSprite[0].
                        SkillAtkTypeIconInstanceController.TypeImage.sprite = ElementSprite[ElementInfoMaster.Value.index];
                        SkillAtkTypeIconInstanceController.IconImage.gameObject.SetActive(false);
                    }
                }
                //バフ・デバフ作成
                else if (elementInfoKey == "4" || elementInfoKey == "5")
                {
                    // Buff and debuff rows use the effect icon prefab but go into the type list
                    // content.
                    GameObject SkillAtkTypeIconInstance = Instantiate(SkillAtkEffectIconBasePre) as GameObject;   //プレハブのインスタンス化
                    SkillAtkTypeIconInstance.transform.SetParent(AtkTypeContent.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(SkillAtkTypeIconInstance, Vector3.one);
                    comment = ElementInfoMaster.Value.commnet;

                    SkillListBaseIconControlle SkillAtkTypeIconInstanceController = SkillAtkTypeIconInstance.GetComponent<SkillListBaseIconControlle>();
                    SkillAtkTypeIconInstanceController.DetailText.text = comment;
                    if (elementInfoKey == "4")
                    {
                        StartCoroutine(SkillAtkTypeIconInstanceController.LoadBaseIcon(ElementInfoMaster.Value.index, SkillListBaseIconControlle.SkillType.DEBUFF));
                    }
                    else if (elementInfoKey == "5")
                    {
                        StartCoroutine(SkillAtkTypeIconInstanceController.LoadBaseIcon(ElementInfoMaster.Value.index, SkillListBaseIconControlle.SkillType.BUFF));
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// ×ボタン押下時のイベント設定
    /// </summary>
    private void SetButton()
    {
        // Multi-touch clicks and clicks while Escape is held are ignored, and First means the
        // close button acts only once.
        CloseButton.OnClickAsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).First().Subscribe(_ =>
        {
            // Back input stays disabled for the whole close animation and is turned back on only
            // in the callback.
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            DestroyPopup(() =>
            {
                // Only the close-button path drops the last back event before the popup is
                // destroyed; the back-button path below does not.
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(this.gameObject);
            });
        });

        Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
        {
            Singleton<BackButtonManager>.Instance.SetEneble(false);
            DestroyPopup(() =>
            {
                Singleton<BackButtonManager>.Instance.SetEneble(true);
                Destroy(this.gameObject);
            });
        });
    }

    /// <summary>
    /// Popup破棄前のアニメーション処理
    /// </summary>
    /// <param name="action">アニメーション完了した後に呼びたい処理</param>
    private void DestroyPopup(System.Action action)
    {
        StartCoroutine(DestroyPopupCoroutine(action));
    }
    private IEnumerator DestroyPopupCoroutine(System.Action action)
    {
        // Clearing PopupFlag starts the close animation; the callback runs after a fixed 0.5 s
        // wait, whatever the clip's real length.
        Anim.SetBool("PopupFlag", false);

        yield return new WaitForSeconds(0.5f);

        action();
    }
}
