/*
 * Builds a yes/no confirmation popup for exchanging selected accessories. SetExchangePop stores
 * the two callbacks that the buttons wired in Awake invoke, and copies each selected list entry
 * into the child slots of ExchangeAcceIcon as a non-clickable icon. It also shows the caution text
 * only when a selected accessory has rarity 3 or higher.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

public class AccessoryExchngePop : MonoBehaviourCustom {
    /// <summary> 変更点を書くテキスト </summary>
    public Text text;
    /// <summary> はいボタン </summary>
    public Button YesButton;
    /// <summary> いいえボタン </summary>
    public Button NoButton;
    /// <summary> アクセサリーアイコン </summary>
    public GameObject ExchangeAcceIcon;
    /// <summary> 交換したのをステータスに反映されないと伝えるテキスト </summary>
    public Text cautionText;
    /// <summary> 選んだアクセサリーのリスト </summary>
    List<AccessoryList> Item = new List<AccessoryList>();
    /// <summary> アクセサリーアイコンのゲームオブジェクトリスト </summary>
    List<Transform> Icon = new List<Transform>();
    /// <summary> Yesボタン押下時のアクション </summary>
    UnityAction Action;
    /// <summary> Noボタン押下時のアクション </summary>
    UnityAction NoAction;


    void Awake()
    {
        this.YesButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                // The callbacks come from SetExchangePop, so that method must run before either
                // button is pressed.
                Action();
            });
        this.NoButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                NoAction();
            });
    }
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// ポップアップを作る
    /// </summary>
    /// <param name="item">選んだアイテムのリスト</param>
    /// <param name="change">テキスト</param>
    /// <param name="action">Yesを押したら行われる処理</param>
    /// <param name="noaction">Noを押したら行われる処理</param>
    public void SetExchangePop(List<AccessoryList> item, string change, UnityAction action, UnityAction noaction)
    {
        Item = item;
        Action = action;
        NoAction = noaction;
        // Each child of ExchangeAcceIcon is a slot, and item i goes into slot i, so there must be
        // at least as many children as items.
        foreach (Transform child in ExchangeAcceIcon.transform)
        {
            Icon.Add(child);
        }
        for (int i = 0; i < Item.Count; i++)
        {
            // Clones the list entry itself; SetNoClick then stops the clone from reacting to
            // clicks and hides its selection and count markers.
            GameObject gameObject = (GameObject)Instantiate(Item[i].gameObject, Vector3.zero, Quaternion.identity);
            gameObject.GetComponent<AccessoryList>().SetNoClick();
            gameObject.transform.SetParent(Icon[i]);
            RectTransform iconRect = gameObject.GetComponent<RectTransform>();
            iconRect.anchoredPosition = Vector3.zero;
            iconRect.localScale = Vector3.one;
        }
        text.text = change;
        // Example: items of rarity 2 and 4 show the caution, while items that are all below 3 hide
        // it.
        AccessoryList accessoryList = item.Find((AccessoryList x) => x.GetAccessoryData().accessoryDM.rarity >= 3);
        cautionText.gameObject.SetActive(accessoryList != null);
    }
}
