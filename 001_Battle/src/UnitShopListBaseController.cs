/*
 * Each pooled row holds a unit layout and a skin layout; Subscribe shows only the layout for the
 * model's category and binds the model to it.
 */
using UnityEngine;

public class UnitShopListBaseController : MonoBehaviour {

    [SerializeField] private UnitShopListBase UnitBase;
    [SerializeField] private UnitShopListBase SkinBase;

    public void Subscribe(UnitShopListBase.Model model) {
        UnitBase.gameObject.SetActive(model.category == UnitShopController.Category.Unit);
        SkinBase.gameObject.SetActive(model.category == UnitShopController.Category.Skin);
        UnitShopListBase activeBase = model.category == UnitShopController.Category.Unit ? UnitBase : SkinBase;
        activeBase.Subscribe(model);
    }
}
