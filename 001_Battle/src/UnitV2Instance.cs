/*
 * Creates and removes the unit screen's UI pieces from prefabs held in UnitV2Object. Most creator
 * methods clone a prefab and parent it to the GameUIManager canvas, its UIController content
 * layer, or UnitV2Object.Root. They then run InitRectTransform and record the clone in a matching
 * UnitV2Object field. The paired Destroy method reads that field, destroys the object and sets the
 * field back to null. Some creators remove the previous copy first so only one stays tracked,
 * while the tutorial, level-up, awake and equip creators leave the clone untracked and the caller
 * owns it.
 */
using UnityEngine;
using UnityEngine.UI;
using ExtentionType = UnitV2Controller.ExtensionsType;

public class UnitV2Instance : Singleton<UnitV2Instance>
{
    /// <summary>
    /// Any tracked collider is removed before cloning, so repeated calls keep a single collider,
    /// which sits on the canvas root.
    /// </summary>
    public GameObject InstanceUnitCollider ()
    {
        DestroyCollider ();
        GameObject collider = Instantiate (Singleton<UnitV2Object>.Instance.UnitScreenColliderPre);
        collider.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (collider);
        Singleton<UnitV2Object>.Instance.Collider = collider;

        return collider;
    }
    public void DestroyCollider ()
    {
        // Unity's overloaded null check also treats an already destroyed object as null, so a
        // second call, or a call after the object is gone, returns early.
        if (Singleton<UnitV2Object>.Instance.Collider == null) return;

        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.Collider);
        // Clearing the field lets the next InstanceUnitCollider call and UnitV2Object.OnDestroy
        // see that nothing is left to remove.
        Singleton<UnitV2Object>.Instance.Collider = null;
    }
    /// <summary>
    /// Parents under UnitV2Object.Root rather than the canvas, so Root must be assigned before this
    /// runs; no earlier UnitMain is removed first.
    /// </summary>
    public GameObject InstanceUnitMain ()
    {
        GameObject unitMain = Instantiate (Singleton<UnitV2Object>.Instance.UnitMainV2Pre);
        unitMain.transform.SetParent (Singleton<UnitV2Object>.Instance.Root.transform);
        // InitRectTransform is called after SetParent so it works on the object under its final
        // parent.
        Singleton<GameUIManager>.Instance.InitRectTransform (unitMain);
        Singleton<UnitV2Object>.Instance.UnitMain = unitMain;

        return unitMain;
    }
    /// <summary>
    /// Nothing is removed first, so to keep a single tracked accessory panel call DestroyAccessory
    /// before creating another.
    /// </summary>
    public GameObject InstanceUnitAccessory ()
    {
        GameObject unitAccessory = Instantiate (Singleton<UnitV2Object>.Instance.UnitAccessoryV2Pre);
        unitAccessory.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (unitAccessory);
        Singleton<UnitV2Object>.Instance.UnitAccessory = unitAccessory;

        return unitAccessory;
    }
    public void DestroyAccessory ()
    {
        if (Singleton<UnitV2Object>.Instance.UnitAccessory == null) return;

        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.UnitAccessory);
        Singleton<UnitV2Object>.Instance.UnitAccessory = null;
    }
    public GameObject InstanceUnitRuneList ()
    {
        GameObject list = Instantiate (Singleton<UnitV2Object>.Instance.UnitRuneListV2Pre);
        list.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (list);
        Singleton<UnitV2Object>.Instance.UnitRuneList = list;

        return list;
    }
    public void DestroyRunelist ()
    {
        if (Singleton<UnitV2Object>.Instance.UnitRuneList == null) return;

        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.UnitRuneList);
        Singleton<UnitV2Object>.Instance.UnitRuneList = null;
    }
    /// <summary>
    /// The tutorial and level-up canvases are cloned without a parent and are not recorded in
    /// UnitV2Object; the caller owns them.
    /// </summary>
    public GameObject InstanceTutorialCanvas ()
    {
        GameObject instance = Instantiate (Singleton<UnitV2Object>.Instance.TutorialCanvasPre);
        return instance;
    }
    public GameObject InstanceTutorialLvUp ()
    {
        GameObject instance = Instantiate (Singleton<UnitV2Object>.Instance.UnitLvUpCanvasPre);
        return instance;
    }
    /// <summary>
    /// Unlike the other creators this does not record the window; UnitV2Manager stores the return
    /// value in UnitV2Object.BlackWindow itself, which is the field DestroyBlackWindow clears.
    /// </summary>
    public GameObject InstanceBlackWindow ()
    {
        GameObject wnd = Instantiate (Singleton<UnitV2Object>.Instance.BlackWindowPre);
        wnd.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (wnd);
        // Forces the Image colour to opaque white, with every channel at 1, whatever colour the
        // prefab carried.
        wnd.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        return wnd;
    }
    public void DestroyBlackWindow ()
    {
        if (Singleton<UnitV2Object>.Instance.BlackWindow == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.BlackWindow);
        Singleton<UnitV2Object>.Instance.BlackWindow = null;
    }
    public GameObject InstanceUnitFocusFront ()
    {
        DestroyUnitFocusFront ();
        GameObject front = Instantiate (Singleton<UnitV2Object>.Instance.UnitFocusFrontPre);
        front.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (front);
        Singleton<UnitV2Object>.Instance.UnitFocusFront = front;
        return front;
    }
    public void DestroyUnitFocusFront ()
    {
        if (Singleton<UnitV2Object>.Instance.UnitFocusFront == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.UnitFocusFront);
        Singleton<UnitV2Object>.Instance.UnitFocusFront = null;
    }
    /// <summary>
    /// Clears any UnitEquip tracked in UnitV2Object, then returns a fresh, unparented clone; this
    /// method neither parents nor records it, so DestroyUnitEquip only reaches an object some other
    /// code stored in that field.
    /// </summary>
    public GameObject InstanceUnitEquip ()
    {
        DestroyUnitEquip ();
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.UnitEquipPre);
        return equip;
    }
    public void DestroyUnitEquip ()
    {
        if (Singleton<UnitV2Object>.Instance.UnitEquip == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.UnitEquip);
        Singleton<UnitV2Object>.Instance.UnitEquip = null;
    }
    /// <summary>
    /// Replaces any existing break-limit object and places the new one on the canvas root.
    /// </summary>
    public GameObject InstanceUnitBreakLimit ()
    {
        DestroyUnitBreakLimit ();
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.BreakLimitPre);
        equip.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (equip);
        Singleton<UnitV2Object>.Instance.BreakLimit = equip;
        return equip;
    }
    public void DestroyUnitBreakLimit ()
    {
        if (Singleton<UnitV2Object>.Instance.BreakLimit == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.BreakLimit);
        Singleton<UnitV2Object>.Instance.BreakLimit = null;
    }
    /// <summary>
    /// The popup is neither returned nor tracked; WarehouseExtensionController.Init receives the
    /// extension type after layout, so the prefab must carry that component or GetComponent yields
    /// null and the Init call throws.
    /// </summary>
    public void InstanceExtensionPopup (ExtentionType type)
    {
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.WeaponExtensionPopupPre);
        equip.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (equip);

    	WarehouseExtensionController expansionCtrl = equip.GetComponent<WarehouseExtensionController>();
        expansionCtrl.Init(type);
    }
    /// <summary>
    /// The weapon sell, exchange and strength screens share one pattern: content-layer parent,
    /// their own UnitV2Object field, and no earlier copy removed first.
    /// </summary>
    public GameObject InstanceWeaponSell ()
    {
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.WeaponSellPre);
        equip.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (equip);
        Singleton<UnitV2Object>.Instance.WeaponSell = equip;
        return equip;
    }
    public void DestroyWeaponSell ()
    {
        if (Singleton<UnitV2Object>.Instance.WeaponSell == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.WeaponSell);
        Singleton<UnitV2Object>.Instance.WeaponSell = null;
    }
    public GameObject SetWeaponExchange ()
    {
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.UnitWeaponExchangePre);
        equip.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (equip);
        Singleton<UnitV2Object>.Instance.WeaponExchange = equip;
        return equip;
    }
    public void DestroyWeaponExchange ()
    {
        if (Singleton<UnitV2Object>.Instance.WeaponExchange == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.WeaponExchange);
        Singleton<UnitV2Object>.Instance.WeaponExchange = null;
    }
    public GameObject SetWeaponStrength ()
    {
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.UnitWeaponStrengthPre);
        equip.transform.SetParent (Singleton<GameUIManager>.Instance.Canvas.GetComponent<UIController>().contentLayer.transform);
        Singleton<GameUIManager>.Instance.InitRectTransform (equip);
        Singleton<UnitV2Object>.Instance.WeaponStrength = equip;
        return equip;
    }
    public void DestroyWeaponStrength ()
    {
        if (Singleton<UnitV2Object>.Instance.WeaponStrength == null) return;
        MonoBehaviourCustom.Destroy (Singleton<UnitV2Object>.Instance.WeaponStrength);
        Singleton<UnitV2Object>.Instance.WeaponStrength = null;
    }
    /// <summary>
    /// Returns an unparented, untracked copy of the awake effect canvas.
    /// </summary>
    public GameObject InstanceAwake ()
    {
        GameObject equip = Instantiate (Singleton<UnitV2Object>.Instance.UnitAwakeCanvasPre);
        return equip;
    }
}
