/*
 * Builds one reward row in a guild raid point list and makes a tap on it open a matching detail
 * popup. Init stores the reward data, writes the point label, calls SetComplete to mark the row as
 * claimed or released, and then takes one of two paths. A floor entry hides the icon and a tap
 * opens a release-conditions popup. Any other entry loads its icon by asset type and wires the tap
 * to a popup chosen by that type. GetIconCoroutine loads icons from asset bundles, dimming the
 * icon until the load finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;

public class GuildRaidPointItemController : MonoBehaviour {

    /// <summary>
    /// SetComplete, SetReleaseIcon and SetGetIcon switch these markers on and off; none of them is
    /// ever hidden again here.
    /// </summary>
    public GameObject GetIcon, ReleaseObj, ReleasedObj;

    public RawImage IconImage;

    public Text ValueText, PointValueText;

    /// <summary>
    /// Both Init and InitReleaseButton subscribe to this click source, and its enabled flag decides
    /// whether taps on a normal reward do anything.
    /// </summary>
    public LimitingDistanceClick ldc = new LimitingDistanceClick();

    /// <summary>
    /// Kept from Init so that SetComplete can read the same reward entry later.
    /// </summary>
    GuildRaidData.GuildRaidRewardData data;



    /// <summary>
    /// SetComplete runs before the floor check because it handles both floor and reward entries.
    /// The icon load and the click subscription only happen for non-floor entries.
    /// </summary>
    public void Init(GuildRaidData.GuildRaidRewardData _data)
    {
        data = _data;
        int asset_id = data.item_id; //item_id
        int asset_type = data.item_type; //item_type
        int value = data.item_value;//item_value
        int point = data.point; //point
        bool isFloor = data.isFloor;//isFloor
        PointValueText.text = point.ToString()+"P";
        SetComplete();
        if (isFloor)
        {
            InitReleaseButton(data);
            // Returning here skips the quantity text, the icon load and the detail-popup
            // subscription, so a floor row only reacts through InitReleaseButton.
            return;
        }
        ValueText.text ="×"+ value.ToString();
        switch ((ASSET_TYPE)asset_type)
        {
            case ASSET_TYPE.UNIT:
                // The alpha texture is read from the shared unit material and its main texture is
                // cleared there. The image then gets its own copy, so the alpha set afterwards
                // changes only this icon.
                var alphaTex = Singleton<GameUIManager>.Instance.UnitIconMaterial.GetTexture("_AlphaTex");
                Singleton<GameUIManager>.Instance.UnitIconMaterial.SetTexture("_MainTex", null);
                this.IconImage.material = Singleton<GameUIManager>.Instance.UnitIconMaterial;
                this.IconImage.material = new Material(this.IconImage.material);
                this.IconImage.material.SetTexture( "_AlphaTex", alphaTex );
                // The coroutine is started by name, with the path from GetLoadRawImagePath.
                // GetIconCoroutine does nothing if the path is empty.
                StartCoroutine("GetIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(this.IconImage, (int)asset_type, (int)asset_id));
                break;
            case ASSET_TYPE.USER_ICON:
                this.IconImage.material = null;
                StartCoroutine("GetIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(this.IconImage, (int)asset_type, (int)asset_id));
                break;
            case ASSET_TYPE.PURCHASE_ITEM:
            case ASSET_TYPE.EXP_ITEM:
            case ASSET_TYPE.BREAK_LIMIT_ITEM:
            case ASSET_TYPE.JOB_POINT:
            case ASSET_TYPE.RAID_POINT:
            case ASSET_TYPE.GUILD_ICON:
                // These types are loaded through DownLoadRawImage rather than GetIconCoroutine, so
                // they get no loading indicator or alpha fade from this class.
                GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(this.IconImage, (int)asset_type, (int)asset_id, false);
                break;
            default:
                StartCoroutine("GetIconCoroutine", GMSingleton<GameManager>.Instance.IconLoader.GetLoadRawImagePath(this.IconImage, (int)asset_type, (int)asset_id));
                break;
        }
        //スライドしているタイミングでのポップアップ表示の防止の為
        if ((ASSET_TYPE)asset_type ==ASSET_TYPE.ITEM //  2
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.RUNE  // 3
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.ACCESSORY // 4
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.UNIT // 7
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.EVENT_ITEM // 9
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.USER_ICON // 10
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.WEAPON // 12
            || (ASSET_TYPE)asset_type ==ASSET_TYPE.GUILD_ICON // 13
            || (ASSET_TYPE)asset_type == ASSET_TYPE.AWAKE_ITEM// 16
            )
        {
            // The enabled types are exactly those that have a case in the tap switch below. Every
            // other type has no popup, so its clicks are switched off.
            ldc.enabled = true;
        }
        else
        {
            ldc.enabled = false;
        }

        // Each click that passes IsButtonPushOk is taken by First and handled, and Repeat then
        // subscribes again, so later clicks are handled one at a time too. asset_id and asset_type
        // are captured from this Init call.
        ldc.OnClick
            .AsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                switch ((ASSET_TYPE)asset_type)
                {
                    case ASSET_TYPE.ITEM:
                        {
                            // The item popup is created under the main canvas, and its name and
                            // comment are read from itemData by asset_id.
                            GameObject iPop = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.TreasureBattleItemPopupPre);
                            iPop.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(iPop, Vector3.one);
                            IconPopup iconPopup = iPop.GetComponent<IconPopup>();
                            iconPopup.titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData[asset_id].name;
                            iconPopup.detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData[asset_id].comment;
                            // D4 pads the id to four digits; for example, id 7 gives
                            // "/Image/icon/Item/ci0007_tex".
                            iconPopup.iconLoader.Load(string.Format("/Image/icon/Item/ci{0:D4}_tex", asset_id), false, true);
                            iconPopup.positiveBtn.OnClickAsObservable().Subscribe(d =>
                            {
                                // Closing by button turns the back button off and removes the last
                                // back event, the one registered below, while the close animation
                                // runs. After "PopupFlag" turns false it turns the back button
                                // back on and destroys the popup.
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                iconPopup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Destroy(iPop);
                                });
                            }).AddTo(this);
                            // Pressing back closes the popup the same way but does not call
                            // DeleteLastEvent.
                            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
                            {
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                iconPopup.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Destroy(iPop);
                                });
                            }, null);
                            break;
                        }
                    case ASSET_TYPE.RUNE:
                        RuneExtension.OpenRunePopup(Singleton<GuildRaidController>.Instance.CtrlObj.RunePopupPre, Singleton<GameUIManager>.Instance.Canvas.transform, asset_id);
                        break;
                    case ASSET_TYPE.ACCESSORY:
                        AccessoryExtension.OpenAccePop(Singleton<GuildRaidController>.Instance.CtrlObj.AcceDetailPopupPre, Singleton<GameUIManager>.Instance.Canvas.transform, asset_id);
                        break;
                    case ASSET_TYPE.UNIT:
                        {
                            // The unit master record is looked up by the id as a string.
                            // DestroySceneObject is added to the created detail canvas.
                            GameObject UnitDetailOb = GameObject.Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.UnitDetailCanvasPre);
                            Singleton<UnitDetailControllerV2>.Instance.Init(CacheManager.UnitMasterData[asset_id.ToString()], null);
                            UnitDetailOb.AddComponent<DestroySceneObject>();
                            break;
                        }
                    case ASSET_TYPE.EVENT_ITEM:
                        // asset_id is not passed to this popup.
                        Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(Singleton<GuildRaidController>.Instance.CtrlObj.EventItemDetailPopupPre, Singleton<GameUIManager>.Instance.Canvas.transform);
                        break;
                    case ASSET_TYPE.USER_ICON:
                        {
                            // Works like the item popup, but the text comes from IconsMasterData
                            // and SetEvent is also given SE_NAME.OK_SMALL.
                            GameObject iPop = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.TreasureBattlePlayerIconPopupPre);
                            iPop.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(iPop, Vector3.one);
                            PlayerIconPopup playerIcon = iPop.GetComponent<PlayerIconPopup>();
                            playerIcon.titleText.text = CacheManager.IconsMasterData[asset_id.ToString()].name;
                            playerIcon.detailText.text = CacheManager.IconsMasterData[asset_id.ToString()].comment;
                            playerIcon.iconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", asset_id),false, true);
                            playerIcon.positiveBtn.OnClickAsObservable().Subscribe(e =>
                            {
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                playerIcon.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Destroy(iPop);
                                });
                            }).AddTo(this);
                            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
                            {
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                playerIcon.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Destroy(iPop);
                                });
                            }, SE_NAME.OK_SMALL, null);
                            break;
                        }
                    case ASSET_TYPE.WEAPON:
                        Singleton<GuildRaidController>.Instance.CtrlInstance.InstanceWeaponDetail(asset_id);
                        break;
                    case ASSET_TYPE.GUILD_ICON:
                        {
                            // Guild icons reuse the player icon popup prefab and its
                            // IconsMasterData lookup, and differ only in the GuildIcon image path.
                            GameObject iPop = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.TreasureBattlePlayerIconPopupPre);
                            iPop.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                            Singleton<GameUIManager>.Instance.InitRectTransform(iPop, Vector3.one);
                            PlayerIconPopup guildIcon = iPop.GetComponent<PlayerIconPopup>();
                            guildIcon.titleText.text = CacheManager.IconsMasterData[asset_id.ToString()].name;
                            guildIcon.detailText.text = CacheManager.IconsMasterData[asset_id.ToString()].comment;
                            guildIcon.iconLoader.Load(string.Format("/Image/icon/GuildIcon/ig{0:D4}_tex", asset_id),false, true);
                            guildIcon.positiveBtn.OnClickAsObservable().Subscribe(f =>
                            {
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                                guildIcon.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Destroy(iPop);
                                });
                            }).AddTo(this);
                            Singleton<BackButtonManager>.Instance.SetEvent(this, delegate
                            {
                                Singleton<BackButtonManager>.Instance.SetEneble(false);
                                guildIcon.closeAnim.WaitBooleanEndEvent("PopupFlag", false, delegate
                                {
                                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                                    Destroy(iPop);
                                });
                            }, SE_NAME.OK_SMALL, null);
                            break;
                        }
                    case ASSET_TYPE.AWAKE_ITEM:
                        // The awake item popup is parented and sized like the others, then filled
                        // by SetData with the asset id.
                        GameObject popGo = Instantiate(Singleton<GuildRaidController>.Instance.CtrlObj.AwakePopupPre);
                        popGo.transform.SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                        Singleton<GameUIManager>.Instance.InitRectTransform(popGo, Vector3.one);
                        popGo.GetComponent<AwakeItemPopup>().SetData(asset_id);
                        break;
                }
            });
    }

    /// <summary>
    /// The data parameter hides the field of the same name; the popup is given the entry passed in.
    /// The icon is hidden because floor rows show no item.
    /// </summary>
    public void InitReleaseButton(GuildRaidData.GuildRaidRewardData data)
    {
        IconImage.gameObject.SetActive(false);
        ldc.OnClick
            .AsObservable()
            .Where(_ => Singleton<GameUIManager>.Instance.IsButtonPushOk())
            .First()
            .Repeat()
            .Subscribe(_ =>
            {
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
                // Each accepted tap creates a new release-conditions popup and fills it with this
                // entry.
                var pop = Singleton<GuildRaidController>.Instance.CtrlInstance.InstanceLevelReleaseConditionsPopup().GetComponent<GuildRaidReleaseConditionPopupController>();
                pop.Init(data);

            });     
    }

    /// <summary>
    /// The icon is hidden behind a loading indicator while its asset bundle loads, then shown
    /// again. With an empty path the icon keeps whatever it had.
    /// </summary>
    IEnumerator GetIconCoroutine(string path)
    {
        if (path == string.Empty)
        {
            yield break;
        }
        IconImage.GetComponent<UIAssetLoadController>().MakeAssetLoadingObjDontDestroyAtNotActive(LoadingController.LOAD_UI_SIZE.L48x48, IconImage.transform, null);
        IconImage.texture = null;
        // Color is a struct, so the changed copy must be assigned back to take effect.
        Color col = IconImage.color;
        col.a = 0;
        IconImage.color = col;
        // アセットバンドルロード
        using (NetworkManager.NetworkResponse response = Singleton<NetworkManager>.Instance.LoadAssetBundle(path, true, false, 0, string.Empty))
        {
            // Polls once per frame until the bundle request completes.
            while (response.IsDone == false)
            {
                yield return null;
            }
            if (response.Error == null)
            {
                var tex = this.IconImage;
                if (tex != null)
                {
                    // The texture is set only when the request has no error and the image still
                    // exists.
                    tex.texture = response.AssetBundle as Texture2D;
                }
            }
        }

        // Alpha is restored and the indicator removed even after an error, which leaves an empty
        // but visible icon.
        col.a = 1;
        IconImage.color = col;
        IconImage.GetComponent<UIAssetLoadController>().DestroyAssetLoadParentObj();
    }

    /// <summary>
    /// Marks a floor entry as reached: shows the released marker, hides the pending one and tints
    /// the icon to mid gray.
    /// </summary>
    void SetReleaseIcon()
    {
        ReleasedObj.SetActive(true);
        ReleaseObj.SetActive(false);
        // The three-argument Color constructor sets alpha to 1, so this also clears any fade left
        // from loading.
        IconImage.color = new Color(0.5f,0.5f,0.5f);
    }

    /// <summary>
    /// Marks a claimed reward with the GetIcon marker and the same gray tint.
    /// </summary>
    void SetGetIcon()
    {
        GetIcon.SetActive(true);
        IconImage.color = new Color(0.5f, 0.5f, 0.5f);
    }

    public void SetComplete()
    {
        if (data.isFloor)
        {
            // A floor entry is released by points or by member count. For example, CurrentPoint
            // 1200 against point 1000 releases it. An un_lock_member of 0 turns off the member
            // rule, while an un_lock_member of 5 with 6 guild members releases it.
            if (Singleton<GuildRaidController>.Instance.CtrlData.CurrentPoint >= data.point || (data.un_lock_member !=0 && data.un_lock_member <= Singleton<GuildRaidController>.Instance.CtrlData.GuildMemberNum))
            {
                SetReleaseIcon();
            }else
            {
                // Not reached yet: only the pending marker is shown, and the icon color is left
                // alone.
                ReleaseObj.SetActive(true);
            }
        } else
        {
            // The user reward data is keyed first by reward id, then by point. Both keys are
            // checked before indexing, and a missing entry leaves the row unmarked.
            if (Singleton<GameDataManager>.Instance.userGuildRaidRewardData.Data.ContainsKey(data.id) && Singleton<GameDataManager>.Instance.userGuildRaidRewardData.Data[data.id].ContainsKey(data.point))
            {
                // Only a status of 2 or more shows the claimed marker; lower values change
                // nothing.
                if (Singleton<GameDataManager>.Instance.userGuildRaidRewardData.Data[data.id][data.point].status >= 2)
                {
                    SetGetIcon();
                }
            }
        }


    }
}
