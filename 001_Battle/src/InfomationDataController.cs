/*
 * Holds the notice list in a ReactiveProperty and shows its count in a bound Text. SetData refills
 * the list from a JSON array; SetText binds the Text and an optional count callback; Update lets
 * the S key add an empty entry and the A key clear the list. The list is changed in place, so the
 * property itself does not notify. Each path instead subscribes the Text again, which makes the
 * property push its current value and refresh the count.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class InfomationDataController : SuperDataController
{
    private Text text;
    private Action<int> action;

    public ReactiveProperty<List<Infomation>> Data { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Data exists only after Awake, so SetData and SetText must not run before it.
        Data = new ReactiveProperty<List<Infomation>>();
        Data.Value = new List<Infomation>();
        if (text != null)
        {
            Data.SubscribeToText(text, x => x.Count.ToString());
        }
    }

    /// <summary>
    /// 設定
    /// </summary>
    /// <param name="json">Json.</param>
    public override void SetData(JsonData json)
    {
        // The list is loaded from an array; the check below rejects anything else.
        if (json == null)
        {
            // A null input leaves the current list and its display unchanged.
            return;
        }

        lock (Data)
        {
            // A non-array input returns inside the lock, again without touching the list.
            if (!json.IsArray)
            {
                return;
            }

            // The same list instance is cleared and refilled; Data.Value is never reassigned.
            Data.Value.Clear();
            for (int i = 0; i < json.Count; i++)
            {
                Infomation infomation = new Infomation();
                infomation.Set(json[i]);
                Data.Value.Add(infomation);
            }
        }

        if (text != null)
        {
            // The new subscription receives the current value at once, so the Text shows the
            // refilled count and the callback gets the same number.
            Data.SubscribeToText(text, x => { if (action != null) { action(x.Count); } return x.Count.ToString(); });
        }
    }

    /// <summary>
    /// お知らせ件数取得
    /// </summary>
    /// <param name="_text"></param>
    public void SetText(Text _text, Action<int> _action = null)
    {
        // The callback is stored before subscribing, so its first call receives the current count.
        text = _text;
        action = _action;
        Data.SubscribeToText(text, x => { if (action != null) { action(x.Count); } return x.Count.ToString(); });
    }

    private void Update()
    {
        // お知らせ件数を増やす
        if (Input.GetKeyDown(KeyCode.S))
        {
            // Adds a default entry, with a null name and zero id and count, only to change the
            // shown count.
            Data.Value.Add(new Infomation());
            if (text != null)
            {
                Data.SubscribeToText(text, x => { if (action != null) { action(x.Count); } return x.Count.ToString(); });
            }
        }
        // お知らせ件数を減らす
        else if (Input.GetKeyDown(KeyCode.A))
        {
            // Empties the list, so the count shown becomes 0.
            Data.Value.Clear();
            if (text != null)
            {
                Data.SubscribeToText(text, x => { if (action != null) { action(x.Count); } return x.Count.ToString(); });
            }
        }
    }
}
