/*
 * Builds a list window of stack-ability icons from a dictionary and wires the back button to close
 * it. Init sorts entries that have master data ahead of those without, instantiates one icon per
 * entry under Content, and registers a back handler. Closing runs one of two coroutines: if
 * SetOtherControllDetail was called before Init, the main detail view is rebuilt through that
 * controller; otherwise it is rebuilt through the shared singleton detail managers. Both
 * coroutines disable back input, recreate the detail window, wait 0.3 seconds, re-enable input and
 * destroy this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class StackListController : MonoBehaviour {

    public GameObject StackListBasePre;
    public GameObject Content;
    public GameObject EmptyText;
    //ウィンドウのアニメ用
    public Animator Anim;

    //ユニット詳細のController
    private OtherUnitDetailController CtrlOtherDetail;

    //ユニット詳細のControllerセット
    public void SetOtherControllDetail(OtherUnitDetailController data)
    {
        // Call this before Init, because Init reads this field to decide whether to hook
        // BackButtonAction, and the back-event lambda reads it again when the button is pressed.
        CtrlOtherDetail = data;
    }

    //引き継ぎから開始
    public void Init(Dictionary<int, ComboExtensions.StackAbility> data)
    {
        // バフ・デバフが無ければそう表示する。
        if (data.Count == 0)
        {
            // With no entries no icons are made, but the back button is still registered below.
            EmptyText.SetActive(true);
        }
        else
        {
            EmptyText.SetActive(false);

            // 表示リストを作成する
            List<ComboExtensions.StackAbility> UseableStackAbilityList = new List<ComboExtensions.StackAbility>();
            // 表示する順番にリストへ加える。
            List<ComboExtensions.StackAbility> UnUseableStackAbilityList = new List<ComboExtensions.StackAbility>();
            foreach (KeyValuePair<int, ComboExtensions.StackAbility> item in data)
            {
                //データが0なら表示しない
                if (item.Value.ID == 0) { }
                //マスターデータが無いなら未実装のエフェクト
                else if (item.Value.abilityDM == null)
                {
                    UnUseableStackAbilityList.Add(item.Value);
                }
                else
                {
                    UseableStackAbilityList.Add(item.Value);
                }
            }

            //ソート
            UseableStackAbilityList.Sort(ComboExtensions.CompareStack);
            UnUseableStackAbilityList.Sort(ComboExtensions.CompareStack);

            // Appending the sorted unusable list after the sorted usable one keeps entries without
            // master data at the end: usable [A,B] and unusable [C] give A,B,C.
            for (int i = 0; i < UnUseableStackAbilityList.Count; i++)
            {
                UseableStackAbilityList.Add(UnUseableStackAbilityList[i]);
            }

            //アイコン生成
            foreach (var item in UseableStackAbilityList)
            {
                GameObject NewIcon = Instantiate(StackListBasePre) as GameObject;
                NewIcon.transform.SetParent(Content.transform);
                // The icon is parented first and then its rect transform is reset with unit scale,
                // so it lays out inside Content.
                Singleton<GameUIManager>.Instance.InitRectTransform(NewIcon, Vector3.one);

                StackIconController TmpStackIconController = NewIcon.GetComponent<StackIconController>();
                TmpStackIconController.StackAbility = item;
                TmpStackIconController.Init();
            }
        }

        // 戻るボタンに機能を割り当てる。
        Singleton<BackButtonManager>.Instance.SetEvent(this, () => {
            if (CtrlOtherDetail != null){
                // The coroutine is chosen when the button is pressed and is started by its name
                // string, so renaming either coroutine method means updating these strings.
                StartCoroutine("OtherBackButtonCoroutine");
            } else {
                StartCoroutine("BackButtonCoroutine");
            }
        }, null);

        // 戻るボタンを押した時の挙動設定
        if (CtrlOtherDetail != null)
        {
            // Lets the other detail controller's own back action close this window through the
            // same coroutine.
            CtrlOtherDetail.CtrlData.BackButtonAction = SetBackButton;
        }
    }

    private void SetBackButton()
    {
        StartCoroutine("OtherBackButtonCoroutine");
    }

    //　ボタンか戻るボタンでウィンドウを消す（非通信）
    private IEnumerator BackButtonCoroutine()
    {
        //戻るボタン無効化
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //ユニット詳細（情報）画面のコライダーを生成
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailCollider();

        // The shared back-button counter is decremented only on this path, not in
        // OtherBackButtonCoroutine.
        Singleton<UnitDetailDataV2>.Instance.BackButtonCount--;

        //舞踏会画面の場合、現在のユニット詳細UIの戻るボタンをOFF
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
        }
        // Clearing this animator flag takes the window out of its effect-list state.
        Anim.SetBool("EffectListSceneFlag", false);

        //ユニット詳細ウィンドウ生成
        Singleton<UnitDetailInstanceV2>.Instance.InstanceUnitDetailMain();
        if (Singleton<UnitDetailDataV2>.Instance.isNotOwnUnit)
        {
            Singleton<UnitDetailMainControllerV2>.Instance.InitNoOwnUnit();
        }
        else
        {
            Singleton<UnitDetailMainControllerV2>.Instance.Init();
        }
        Singleton<UnitDetailMainControllerV2>.Instance.SetSceneAnimation(6);

        // Back input stays disabled and the collider stays in place during this wait.
        yield return new WaitForSeconds(0.3f);

        //戻るボタン有効化
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        //ユニット詳細のコライダーを削除
        Singleton<UnitDetailInstanceV2>.Instance.DestroyUnitDetailCollider();

        // Destroying this object also ends the coroutine, so this must stay the last step.
        Destroy(this.gameObject);
    }

    //　ボタンか戻るボタンでウィンドウを消す（通信）
    private IEnumerator OtherBackButtonCoroutine()
    {
        //戻るボタン無効化
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        //ユニット詳細（情報）画面のコライダーを生成
        CtrlOtherDetail.CtrlInstance.InstanceUnitDetailCollider();

        //舞踏会画面の場合、現在のユニット詳細UIの戻るボタンをOFF
        if (Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Gacha)
        {
            Singleton<BackButtonManager>.Instance.UIBackButtonOnOff(false);
        }
        Anim.SetBool("EffectListSceneFlag", false);

        // The new main controller is registered with CtrlOtherDetail and given a reference back to
        // it before its Init runs.
        OtherUnitDetailMainController tmp = CtrlOtherDetail.CtrlInstance.InstanceUnitDetailMain().GetComponent<OtherUnitDetailMainController>();
        CtrlOtherDetail.SetOtherUnitDetailMainController(tmp);
        tmp.CtrlDetail = CtrlOtherDetail;

        tmp.Init();
        tmp.SetSceneAnimation(6);

        yield return new WaitForSeconds(0.3f);

        //戻るボタン有効化
        Singleton<BackButtonManager>.Instance.SetEneble(true);

        //ユニット詳細のコライダーを削除
        CtrlOtherDetail.CtrlInstance.DestroyUnitDetailCollider();

        Destroy(this.gameObject);
    }
}
