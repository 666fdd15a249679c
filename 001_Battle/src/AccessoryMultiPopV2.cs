/*
 * Shows a detail popup for one accessory or one weapon and closes it on the next tap. Each SetPop
 * raises its own Animator flag, fills the detail view, turns the back button off and stores the
 * close action. Update runs that action when the primary mouse button is released. SetPop must run
 * before that first release, since Update calls Action directly.
 */
using System;
using UnityEngine;

public class AccessoryMultiPopV2 : MonoBehaviourCustom
{
    public AccessoryDetailControllerV2 Detail;      // アクセサリー詳細
    public WeaponDetailController WeaponDetail;     // 武器詳細

    public UnityEngine.Events.UnityAction Action;
    public OnEventWaitAnimator Anim;
    public Animator MultiAnim;

    public void SetPop(UserAccessoryData accessory)
    {
        if (MultiAnim != null) MultiAnim.SetBool("MultiAcceDetailFlag", true);

        // 詳細表示
        Detail.SetMulti(accessory, 0L);
        Detail.AccessoryActiveObj.SetActive(true);

        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // タップ時の処理
        Action = () =>
        {
            // The destroy and the back-button re-enable happen in the callback handed to Anim, not
            // at the tap itself.
            Anim.WaitBooleanEndEvent("MultiAcceDetailFlag", false, () =>
            {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        };
    }

    public void SetPop(UserWeaponData weapon, bool isSub)
    {
        if (MultiAnim != null) MultiAnim.SetBool("MultiWeaponDetailFlag", true);

        // 詳細表示
        WeaponDetail.InitUserWeapon(weapon, isSub, false);

        Singleton<BackButtonManager>.Instance.SetEneble(false);
        // タップ時の処理
        Action = () =>
        {
            Anim.WaitBooleanEndEvent("MultiWeaponDetailFlag", false, () =>
            {
                Destroy(gameObject);
                Singleton<BackButtonManager>.Instance.SetEneble(true);
            });
        };
    }

    void Update()
    {
        // タップ
        if (Input.GetMouseButtonUp(0))
            Action();
    }
}
