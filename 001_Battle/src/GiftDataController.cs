/*
 * Unity component that exposes a list of received GiftData entries through the read-only
 * receiveData property.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class GiftDataController : MonoBehaviour
{
    private Text text;
    private Action<int> action;

    public System.Collections.Generic.List<GiftData> receiveData { get; private set; }
}
