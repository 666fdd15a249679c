/*
 * Displays one ticket row bound to a reactive Model: the name, owned count, button label and icon
 * follow the model's properties. A click passes the model to its selectAction. Subscribe binds the
 * model, and Start wires the click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UnitShopTicketBase : MonoBehaviour
{
    #region internal class

    public class Model
    {
        public StringReactiveProperty name = new StringReactiveProperty();
        public IntReactiveProperty num = new IntReactiveProperty();
        public StringReactiveProperty buttonText = new StringReactiveProperty();
        public IntReactiveProperty itemId = new IntReactiveProperty();
        public UnityEngine.Events.UnityAction<Model> selectAction;
    }
    #endregion

    [SerializeField]
    private Text NameText;
    [SerializeField]
    private Text NumText;
    [SerializeField]
    private LimitingDistanceClick button;
    [SerializeField]
    private Text buttonText;

    [SerializeField]
    private GameObject BlackPanel;
    [SerializeField]
    private GameObject iconObj;

    protected Model model;

    private void Start()
    {
        // Clicks that arrive before Subscribe are dropped because model is still null.
        button.OnClick.AsObservable().Where(_ => model != null).Subscribe(_ =>
        {
            model.selectAction(model);
        });
    }

    public void Subscribe(Model model)
    {
        this.model = model;
        // A ReactiveProperty pushes its current value on subscribe, so each field is drawn at
        // once. AddTo(this) ends these bindings when this object is destroyed.
        model.itemId.DistinctUntilChanged().Subscribe(id => loadIcon(id)).AddTo(this);
        model.name.DistinctUntilChanged().SubscribeToText(NameText).AddTo(this);
        model.num.DistinctUntilChanged().SubscribeToText(NumText).AddTo(this);
        // An empty label is filtered out, so buttonText keeps its previous text.
        model.buttonText.DistinctUntilChanged().Where(text => text != string.Empty).SubscribeToText(buttonText).AddTo(this);

        // A null selectAction marks the ticket as unusable: the black overlay shows and the button
        // is made non-interactive.
        BlackPanel.SetActive(model.selectAction == null);
        button.Interactible = model.selectAction != null;
    }

    private void loadIcon(int itemId)
    {
        // The {0:D4} specifier gets a string argument and string formatting ignores it, so PadLeft
        // does the padding. Id 7 gives ci0007_tex, and id 12345 stays ci12345_tex.
        string path = string.Format("/Image/icon/Item/ci{0:D4}_tex", itemId.ToString().PadLeft(4, '0'));
        var loadCtrl = iconObj.GetComponent<UIAssetLoadController>();
        if (loadCtrl == null) loadCtrl = iconObj.AddComponent<UIAssetLoadController>();
        loadCtrl.LoadUIsize = LoadingController.LOAD_UI_SIZE.L48x48;
        loadCtrl.DestroyAssetLoadParentObj();
        loadCtrl.Load(path);

        // AssetIconControllerを貼り付けて画像に対するタップ判定を追加
        if (!iconObj.GetComponent<AssetIconController>())
        {
            iconObj.gameObject.AddComponent<AssetIconController>().Init(2, itemId);//2はアイテム
        }
        else
        {
            iconObj.GetComponent<AssetIconController>().Init(2, itemId);//2はアイテム
        }
    }
}
