/*
 * Fills a weapon-swap popup that shows the chosen weapon beside the one currently in the slot,
 * marks each stat and the weapon point as up or down, and wires the OK, Cancel and back-button
 * handling. Init must be called after the popup is instantiated. It builds WeaponDetailController
 * panels from DetailBase, compares the two weapons, and subscribes the buttons, with each
 * subscription tied to this component's lifetime through AddTo. On OK, the path depends on which
 * unit already holds the chosen weapon: no unit sends the equip request at once, another unit
 * opens the AletPop alert, and this same unit asks for confirmation in a generic popup. A
 * successful equip runs multi_action, then equip_action, and then closes and destroys the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class WeaponChangeEquipController : MonoBehaviour
{
    public GameObject DetailBase = null;

    public GameObject BeforeDetailBaseParent = null;
    public GameObject AfterDetailBaseParent = null;

    /// <summary>
    /// Panels built in Init. before_detail stays null when no weapon is currently in the slot.
    /// </summary>
    WeaponDetailController before_detail = null;
    WeaponDetailController after_detail  = null;

    public Button OKBtn     = null;
    public Button CancelBtn = null;

    public PopupObjects popUpObjects = null;

    /// <summary>
    /// Value-text colors for a stat that drops or rises against the current weapon. A stat that is
    /// equal is left untouched.
    /// </summary>
    private Color32 UpColor   = new Color32( 0, 255, 60, 255 );
    private Color32 DownColor = new Color32( 255, 50, 50, 255 );

    private Color32 DefPointOutlineColor  = new Color32( 200, 60, 0, 255 );
    /// <summary>
    /// Text and outline colors for LightLvText, chosen by comparing GetWeaponPoint of the two
    /// weapons.
    /// </summary>
    private Color32 UpPointTextColor      = new Color32( 0, 255, 100, 255 );
    private Color32 UpPointOutlineColor   = new Color32( 0, 80, 0, 255 );
    private Color32 DownPointTextColor    = new Color32( 255, 140, 0, 255 );
    private Color32 DownPointOutlineColor = new Color32( 100, 30, 0, 255 );

    /// <summary>
    /// Shown in place of the before panel when the slot is empty.
    /// </summary>
    public GameObject BeforeEmpty = null;

    /// <summary>
    /// Prefab for the alert shown when the chosen weapon is equipped on another unit. It must carry
    /// a WeaponEquipAlertController.
    /// </summary>
    public GameObject AletPop = null;

    /// <summary>
    /// now_slot selects both the stat set being compared (parameters for the main slot,
    /// sub_parameters for the sub slot) and the slot value sent to the server. multi_action and
    /// equip_action may be null; when set, they run in that order after a successful equip.
    /// </summary>
    public void Init( UserUnitData uudata,
                      EquipWeaponType now_slot,
                      UserWeaponData before_weapon_data,
                      UserWeaponData after_weapon_data,
                      System.Action multi_action,
                      System.Action equip_action )
    {
        WeaponAllData after_weapon_all_data = after_weapon_data.weapon_id.GetWeaponAllData( after_weapon_data.level, after_weapon_data.awakening );

        WeaponDataModel after_weapon_model = CacheManager.WeaponMasterData[after_weapon_data.weapon_id.ToString()];

        // The after panel is always built. It is parented under AfterDetailBaseParent before
        // InitRectTransform runs with a scale of one.
        GameObject after_obj = Object.Instantiate( DetailBase );
        after_obj.transform.SetParent( AfterDetailBaseParent.transform );
        Singleton<GameUIManager>.Instance.InitRectTransform( after_obj, Vector3.one );
        after_detail = after_obj.GetComponent<WeaponDetailController>();

        // The bool passed to InitUserWeapon is true only for the sub slot. Any other slot value
        // skips InitUserWeapon entirely.
        if ( now_slot == EquipWeaponType.MAIN_WEAPON )
        {
            after_detail.InitUserWeapon( after_weapon_data, false );
        }
        else if ( now_slot == EquipWeaponType.SUB_WEAPON )
        {
            after_detail.InitUserWeapon( after_weapon_data, true );
        }

        // With a current weapon, both panels are shown but only the after panel is marked. Each
        // stat shows its down marker and DownColor when the current weapon's value is higher, its
        // up marker and UpColor when it is lower, and nothing on a tie. Example: current Atk 120
        // against new Atk 95 activates AtkDownObj and colors AtkValueText with DownColor.
        if ( before_weapon_data != null )
        {
            BeforeEmpty.SetActive( false );

            GameObject g = Object.Instantiate( DetailBase );
            g.transform.SetParent( BeforeDetailBaseParent.transform );
            Singleton<GameUIManager>.Instance.InitRectTransform( g, Vector3.one );
            before_detail = g.GetComponent<WeaponDetailController>();

            WeaponAllData before_weapon_all_data = before_weapon_data.weapon_id.GetWeaponAllData( before_weapon_data.level, before_weapon_data.awakening );

            WeaponDataModel before_weapon_model = CacheManager.WeaponMasterData[before_weapon_data.weapon_id.ToString()];
            // The main slot compares the weapons' parameters.
            if ( now_slot == EquipWeaponType.MAIN_WEAPON )
            {
                before_detail.InitUserWeapon( before_weapon_data, false );
                if ( before_weapon_all_data.parameters.HP > after_weapon_all_data.parameters.HP )
                {
                    after_detail.HpDownObj.SetActive( true );
                    after_detail.HpValueText.color = DownColor;
                }
                else if ( before_weapon_all_data.parameters.HP < after_weapon_all_data.parameters.HP )
                {
                    after_detail.HpUpObj.SetActive( true );
                    after_detail.HpValueText.color = UpColor;
                }

                if ( before_weapon_all_data.parameters.Atk > after_weapon_all_data.parameters.Atk )
                {
                    after_detail.AtkDownObj.SetActive( true );
                    after_detail.AtkValueText.color = DownColor;
                }
                else if ( before_weapon_all_data.parameters.Atk < after_weapon_all_data.parameters.Atk )
                {
                    after_detail.AtkUpObj.SetActive( true );
                    after_detail.AtkValueText.color = UpColor;
                }

                if ( before_weapon_all_data.parameters.Agi > after_weapon_all_data.parameters.Agi )
                {
                    after_detail.AgiDownObj.SetActive( true );
                    after_detail.AgiValueText.color = DownColor;
                }
                else if ( before_weapon_all_data.parameters.Agi < after_weapon_all_data.parameters.Agi )
                {
                    after_detail.AgiUpObj.SetActive( true );
                    after_detail.AgiValueText.color = UpColor;
                }
            }
            else if ( now_slot == EquipWeaponType.SUB_WEAPON )
            {
                // The sub slot compares sub_parameters instead, and both panels show
                // MainWeaponSkillCover; the empty-slot case below also shows it for the sub slot.
                before_detail.InitUserWeapon( before_weapon_data, true );
                before_detail.MainWeaponSkillCover.SetActive( true );
                after_detail.MainWeaponSkillCover.SetActive( true );
                if ( before_weapon_all_data.sub_parameters.HP > after_weapon_all_data.sub_parameters.HP )
                {
                    after_detail.HpDownObj.SetActive( true );
                    after_detail.HpValueText.color = DownColor;
                }
                else if ( before_weapon_all_data.sub_parameters.HP < after_weapon_all_data.sub_parameters.HP )
                {
                    after_detail.HpUpObj.SetActive( true );
                    after_detail.HpValueText.color = UpColor;
                }

                if ( before_weapon_all_data.sub_parameters.Atk > after_weapon_all_data.sub_parameters.Atk )
                {
                    after_detail.AtkDownObj.SetActive( true );
                    after_detail.AtkValueText.color = DownColor;
                }
                else if ( before_weapon_all_data.sub_parameters.Atk < after_weapon_all_data.sub_parameters.Atk )
                {
                    after_detail.AtkUpObj.SetActive( true );
                    after_detail.AtkValueText.color = UpColor;
                }

                if ( before_weapon_all_data.sub_parameters.Agi > after_weapon_all_data.sub_parameters.Agi )
                {
                    after_detail.AgiDownObj.SetActive( true );
                    after_detail.AgiValueText.color = DownColor;
                }
                else if ( before_weapon_all_data.sub_parameters.Agi < after_weapon_all_data.sub_parameters.Agi )
                {
                    after_detail.AgiUpObj.SetActive( true );
                    after_detail.AgiValueText.color = UpColor;
                }
            }

            // A tie in weapon points falls to the else branch, so equal points get the up colors;
            // for example, 30 against 30 gives UpPointTextColor. LightLvText must have an Outline
            // component.
            if ( before_weapon_data.GetWeaponPoint() > after_weapon_data.GetWeaponPoint() )
            {
                after_detail.LightLvText.color = DownPointTextColor;
                after_detail.LightLvText.GetComponent<Outline>().effectColor = DownPointOutlineColor;
            }
            else
            {
                after_detail.LightLvText.color = UpPointTextColor;
                after_detail.LightLvText.GetComponent<Outline>().effectColor = UpPointOutlineColor;
            }
        }
        else
        {
            // With an empty slot, every stat counts as a gain, so all three up markers are shown.
            // The point colors change only when the new weapon's point is above zero; otherwise
            // LightLvText keeps its existing colors.
            BeforeEmpty.SetActive( true );

            after_detail.HpUpObj.SetActive( true );
            after_detail.HpValueText.color = UpColor;
            after_detail.AtkUpObj.SetActive( true );
            after_detail.AtkValueText.color = UpColor;
            after_detail.AgiUpObj.SetActive( true );
            after_detail.AgiValueText.color = UpColor;

            if ( after_weapon_data.GetWeaponPoint() > 0 )
            {
                after_detail.LightLvText.color = UpPointTextColor;
                after_detail.LightLvText.GetComponent<Outline>().effectColor = UpPointOutlineColor;
            }

            if ( now_slot == EquipWeaponType.MAIN_WEAPON )
            {
                // nothing.
            }
            else if ( now_slot == EquipWeaponType.SUB_WEAPON )
            {
                after_detail.MainWeaponSkillCover.SetActive( true );
            }
        }

        // The Where filter drops taps made with two or more touches or while Escape is held.
        OKBtn.OnClickAsObservable()
        .Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )//タッチ数で判断するとiPhoneシミュレータ等だと機能しないので追記
        .Subscribe( _ =>
        {
            // An equip unit ID of zero is treated as the weapon being on no unit, so the request
            // is sent without any confirmation.
            if ( after_weapon_data.GetEquipUnitUniqueID() == 0 )
            {
                //--サウンド関連
                Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SET_ACCESSORY] );
                //バック検知消去
                Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                // The server form takes the unit id, the weapon's id as uwid, and the slot as the
                // enum's integer value. The same form is built again in the confirmation branch
                // below.
                Dictionary<string, string> form = new Dictionary<string, string>();
                form.Add( "user_unit_id", uudata.id.ToString() );
                form.Add( "uwid", after_weapon_data.id.ToString() );
                form.Add( "slot", ( (int)now_slot ).ToString() );

                // The callbacks run only from EquipWeapon's completion callback. The coroutine is
                // started on this component, so destroying the popup before it finishes would stop
                // it.
                StartCoroutine( Singleton<WeaponNetworkController>.Instance.EquipWeapon( form, () =>
                {
                    if ( multi_action != null )
                    {
                        multi_action();
                    }

                    if ( equip_action != null )
                    {
                        equip_action();
                    }

                    // Destroy is deferred to the callback passed to closeAnim.WaitBooleanEndEvent
                    // with PopupFlag false, rather than running immediately.
                    popUpObjects.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
                    {
                        Destroy( gameObject );
                    } );
                } ) );
                // Returning here keeps the ownership checks below from running.
                return;
            }
            // The weapon is equipped on another unit. The alert receives that unit's data, looked
            // up in userUnitData by the equip unit ID, plus both actions and AlertAction, which
            // closes this popup.
            if ( uudata.id != after_weapon_data.GetEquipUnitUniqueID() )
            {
                //--サウンド関連
                Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL] );

                GameObject alert      = Instantiate( AletPop );
                alert.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
                Singleton<GameUIManager>.Instance.InitRectTransform( alert, Vector3.one );
                WeaponEquipAlertController com = alert.GetComponent<WeaponEquipAlertController>();

                com.Init( uudata,
                          Singleton<GameDataManager>.Instance.userUnitData.Data[after_weapon_data.GetEquipUnitUniqueID()],
                          after_weapon_data,
                          now_slot,
                          multi_action,
                          equip_action,
                         AlertAction );
            }
            else
            {
                //--サウンド関連
                Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL] );

                // Otherwise the weapon is on this same unit in the other slot, so a generic popup
                // asks before moving it. Its message text is picked by now_slot.
                GameObject alert      = Instantiate( ( GameObject )Resources.Load( "Popup02Medium" ) );
                alert.transform.SetParent( Singleton<GameUIManager>.Instance.Canvas.transform );
                Singleton<GameUIManager>.Instance.InitRectTransform( alert, Vector3.one );
                PopupObjects com      = alert.GetComponent<PopupObjects>();

                com.titleText.text    = "確認";

                if ( now_slot == EquipWeaponType.MAIN_WEAPON )
                    com.detailText.text = "この武器をサブウェポンから外して、\nメインウェポンに装備しますがよろしいですか？";
                else
                    com.detailText.text = "この武器をメインウェポンから外して、\nサブウェポンに装備しますがよろしいですか？";

                // The positive button's own click sound is disabled because its handler plays the
                // SET_ACCESSORY sound itself.
                com.positiveBtn.GetComponent<CriButtonSoundPlayer>().enabled = false;

                com.positiveBtn.OnClickAsObservable()
                .Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )//タッチ数で判断するとiPhoneシミュレータ等だと機能しないので追記
                .Subscribe( __ =>
                {
                    //--サウンド関連
                    Singleton<CriSoundManager>.Instance.PlaySystemSE( "TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.SET_ACCESSORY] );
                    //バック検知消去
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                    Dictionary<string, string> form = new Dictionary<string, string>();
                    form.Add( "user_unit_id", uudata.id.ToString() );
                    form.Add( "uwid", after_weapon_data.id.ToString() );
                    form.Add( "slot", ( (int)now_slot ).ToString() );

                    // After success, the callbacks run, AlertAction closes and destroys this swap
                    // popup, and the confirmation popup then closes and destroys itself.
                    StartCoroutine( Singleton<WeaponNetworkController>.Instance.EquipWeapon( form, () =>
                    {
                        if ( multi_action != null )
                        {
                            multi_action();
                        }

                        if ( equip_action != null )
                        {
                            equip_action();
                        }

                        AlertAction();

                        com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
                        {
                            Destroy( alert );
                        } );
                    } ) );
                } ).AddTo( this );

                // The negative button closes only the confirmation popup; the swap popup stays
                // open.
                com.negativeBtn.OnClickAsObservable()
                .Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )//タッチ数で判断するとiPhoneシミュレータ等だと機能しないので追記
                .Subscribe( __ =>
                {
                    //バック検知消去
                    Singleton<BackButtonManager>.Instance.DeleteLastEvent();

                    com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
                    {
                        Destroy( alert );
                    } );
                } ).AddTo( this );

                // A second back event is registered for the confirmation popup, on top of the one
                // from Init. The positive and negative handlers call DeleteLastEvent before
                // closing.
                Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
                {
                    com.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
                    {
                        Destroy( alert );
                    } );
                } );
            }
        } ).AddTo( this );

        // Cancel closes without sending any request. Like the positive and negative handlers, it
        // calls DeleteLastEvent before closing, while the back event registered below does not.
        CancelBtn.OnClickAsObservable()
        .Where( x => Input.touchCount < 2 && !Input.GetKey( KeyCode.Escape ) )//タッチ数で判断するとiPhoneシミュレータ等だと機能しないので追記
        .Subscribe( _ =>
        {
            //バック検知消去
            Singleton<BackButtonManager>.Instance.DeleteLastEvent();

            popUpObjects.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
            {
                Destroy( gameObject );
            } );
        } ).AddTo( this );

        Singleton<BackButtonManager>.Instance.SetEvent( this, () =>
        {
            popUpObjects.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
            {
                Destroy( gameObject );
            } );
        } );
    }

    /// <summary>
    /// Drops the last back event, then closes and destroys this swap popup. It runs after a
    /// confirmed move and is also passed to WeaponEquipAlertController.Init as its last argument.
    /// </summary>
    private void AlertAction()
    {
        //--バック検知消去
        Singleton<BackButtonManager>.Instance.DeleteLastEvent();

        popUpObjects.closeAnim.WaitBooleanEndEvent( "PopupFlag", false, () =>
        {
            Destroy( gameObject );
        } );
    }
}
