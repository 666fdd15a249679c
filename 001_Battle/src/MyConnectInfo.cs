/*
 * Each frame, shows onlineObj while the chat manager reports a connection and hides it otherwise.
 */
using UnityEngine;

public class MyConnectInfo : MonoBehaviourCustom
{
    [SerializeField]
    private GameObject onlineObj;

    void Update()
    {
        if (Singleton<GameChatManager>.Instance.IsConnecting())
        {
            onlineObj.SetActive(true);
        }
        else
        {
            onlineObj.SetActive(false);
        }
    }
}
