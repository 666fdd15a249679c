/*
 * Fills one prize cell of the treasure box list and opens a detail popup when the cell is tapped.
 * Init loads the icon and writes the count, the remaining amount and the initial amount. It also
 * decides from the asset type whether tapping is enabled. A tap plays a sound and calls
 * IconLisner, which picks a popup by asset_type_id. Coin items and user icons are built here with
 * their own close button and back-button handler; runes, accessories, units and event items go
 * through other helpers.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Guild
{
    public class GuildTreasureBoxIconController : MonoBehaviour
    {
        public RawImage IconImage;
        public Text ValueText;
        public Text RemainValueText;
        public Text IntialValueText;
        public LimitingDistanceClick thisClick;
        public GameObject WeaponDetailPre;
        public GameObject ItemPopup;
        public GameObject RunePopup;
        public GameObject AccePopup;
        public GameObject UnitDetailPopup;
        public GameObject EventItemPopup;
        public GameObject UserIconPopup;
        /// <summary>
        /// Called once per BoxInfoData by the list builder; each call adds another click
        /// subscription.
        /// </summary>
        public void Init(BoxInfoData data)
        {
            GMSingleton<GameManager>.Instance.IconLoader.DownLoadRawImage(IconImage, data.asset_type_id, data.asset_id, false);
            // Shows the amount per draw with a multiplication sign, e.g. asset_count 3 becomes
            // "×3".
            ValueText.text = "×" + data.asset_count.ToString();
            RemainValueText.text = data.remaining.ToString();
            // Remaining values of 0 or below turn orange-red; other values keep the prefab color.
            if (data.remaining < 1)
                RemainValueText.color = new Color32(255, 100, 0, 255);
            IntialValueText.text = data.max_remaining.ToString();
            // Tapping is disabled when the icon loader reports no detail popup for the type, and
            // always for necessary stones and units.
            if (!GMSingleton<GameManager>.Instance.IconLoader.IsDetailPop(data.asset_type_id) || data.asset_type_id == (int)LinkType.STUDIO_LINK_NECESSARY_STONE || data.asset_type_id == (int)LinkType.STUDIO_LINK_UNIT)
                thisClick.Interactible = false;
            thisClick.OnClick.AsObservable().Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape)).Subscribe(_ =>
            {
                IconLisner(data);
            }).AddTo(this);;
        }
        /// <summary>
        /// Opens the detail popup for the prize's asset type; types without a case do nothing
        /// beyond the tap sound.
        /// </summary>
        public void IconLisner(BoxInfoData data)
        {
            Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);
            var typeID = data.asset_type_id;
            var ID = data.asset_id;
            switch(typeID)
            {
                // The coin item popup takes its name and comment from itemData by ID; the icon
                // path pads ID to four digits, e.g. 7 gives ci0007.
                case (int)LinkType.STUDIO_LINK_COIN_ITEM:
                    var iPop = Instantiate(ItemPopup);
                    iPop.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(iPop, Vector3.one);
                    iPop.GetComponent<IconPopup>().titleText.text = Singleton<GameDataManager>.Instance.itemData.itemData[ID].name;
                    iPop.GetComponent<IconPopup>().detailText.text = Singleton<GameDataManager>.Instance.itemData.itemData[ID].comment;
                    iPop.GetComponent<IconPopup>().iconLoader.Load(string.Format("/Image/icon/Item/ci{0:D4}_tex", ID), false, true);
                    // OK disables the back button and removes this popup's back event, then
                    // destroys the popup after the close animation.
                    iPop.GetComponent<IconPopup>().positiveBtn.OnClickAsObservable().Subscribe(a =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(iPop);
                        });
                    }).AddTo(this);
                    // The back action closes the popup with the same animation.
                    Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        iPop.GetComponent<IconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(iPop);
                        });
                    });
                    break;
                case (int)LinkType.STUDIO_LINK_RUNE:
                    RuneExtension.OpenRunePopup(RunePopup, Singleton<GameUIManager>.Instance.Canvas.transform, ID);
                    break;
                case (int)LinkType.STUDIO_LINK_ACCE:
                    AccessoryExtension.OpenAccePop(AccePopup, Singleton<GameUIManager>.Instance.Canvas.transform, ID);
                    break;
                // The unit popup is instantiated and then set up through the
                // UnitDetailControllerV2 singleton, using unit master data keyed by the ID as a
                // string.
                case (int)LinkType.STUDIO_LINK_UNIT:
                    var unitPop = Instantiate(UnitDetailPopup);
                    Singleton<UnitDetailControllerV2>.Instance.Init(CacheManager.UnitMasterData[ID.ToString()]);
                    unitPop.AddComponent<DestroySceneObject>();
                    break;
                case (int)LinkType.STUDIO_LINK_EVENT_ITEM:
                    var evPop = Singleton<GameUIManager>.Instance.ctrlPopup.OpenEventItemPop(EventItemPopup, Singleton<GameUIManager>.Instance.Canvas.transform);
                    break;
                // The user icon popup takes its text from IconsMasterData keyed by the ID string;
                // the icon path pads ID to four digits, e.g. 12 gives pe0012.
                case (int)LinkType.STUDIO_LINK_USER_ICON:
                    var uPop = Instantiate(UserIconPopup);
                    uPop.GetComponent<RectTransform>().SetParent(Singleton<GameUIManager>.Instance.Canvas.transform);
                    Singleton<GameUIManager>.Instance.InitRectTransform(uPop, Vector3.one);
                    uPop.GetComponent<PlayerIconPopup>().titleText.text = CacheManager.IconsMasterData[ID.ToString()].name;
                    uPop.GetComponent<PlayerIconPopup>().detailText.text = CacheManager.IconsMasterData[ID.ToString()].comment;
                    uPop.GetComponent<PlayerIconPopup>().iconLoader.Load(string.Format("/Image/icon/User2/pe{0:D4}_tex", ID), false, true);
                    uPop.GetComponent<PlayerIconPopup>().positiveBtn.OnClickAsObservable().Subscribe(a =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        Singleton<BackButtonManager>.Instance.DeleteLastEvent();
                        uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(uPop);
                        });
                    }).AddTo(this);
                    // This back registration also passes SE_NAME.OK_SMALL, which the coin item
                    // case does not.
                    Singleton<BackButtonManager>.Instance.SetEvent(this, () =>
                    {
                        Singleton<BackButtonManager>.Instance.SetEneble(false);
                        uPop.GetComponent<PlayerIconPopup>().closeAnim.WaitBooleanEndEvent("PopupFlag", false, () =>
                        {
                            Singleton<BackButtonManager>.Instance.SetEneble(true);
                            Destroy(uPop);
                        });
                    }, SE_NAME.OK_SMALL);
                    break;
                // No popup for necessary stones; Init already disables tapping for this type.
                case (int)LinkType.STUDIO_LINK_NECESSARY_STONE:
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Opens a weapon detail popup under the UI controller's content layer, filled from weapon
        /// master data keyed by id as a string.
        /// </summary>
        private void SetWeaponDetail(int id)
        {
            var inst = Instantiate(WeaponDetailPre);
            inst.transform.SetParent(@Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(inst, Vector3.one);
            var detailCtrl = inst.GetComponent<WeaponDetailPopupController>();
            detailCtrl.InitNoUserWeapon(CacheManager.WeaponMasterData[id.ToString()]);
        }
    }
}
