/*
 * Guild icon on BaseIconItem: an unlocked icon counts as new until a PlayerPrefs key for its id is
 * stored. Locked icons are tinted gray once their image loads.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.Networking;

public class GuildIconItem : BaseIconItem<GuildIconItem.Request>
{
    protected override void setNewIcon()
    {
        // 未所持で新アイコンのをスルー
        data.isNew = !UnityEngine.PlayerPrefs.HasKey("GuildIconNewFlag_" + data.icon_id.ToString()) && data.isUnlock;
        // The first call for an unlocked icon sets isNew and writes the key, so later calls see
        // isNew false. Locked icons never write the key, so they can still show as new once
        // unlocked.
        if (!UnityEngine.PlayerPrefs.HasKey("GuildIconNewFlag_" + data.icon_id.ToString()) && data.isUnlock)
        {
            UnityEngine.PlayerPrefs.SetInt("GuildIconNewFlag_" + data.icon_id.ToString(), 1);
        }
    }

    protected override IEnumerator LoadImage(string path)
    {
        yield return base.LoadImage(path);
        Icon.color = data.isUnlock ? Color.white : Color.gray;
    }

    public new class Request : BaseIconItem<Request>.BaseRequest
    {
        public bool isUnlock;
    }
}
