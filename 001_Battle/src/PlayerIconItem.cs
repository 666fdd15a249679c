/*
 * Player icon cell whose new badge comes from PlayerPrefs: on the player's own list an icon counts
 * as new until it is first shown, because showing it writes the UserIconNewFlag_ key for its id.
 */
using UnityEngine;

public class PlayerIconItem : BaseIconItem<PlayerIconItem.Request> {
    public class Request : BaseIconItem<PlayerIconItem.Request>.BaseRequest
    {
        public bool isMyList = true;
    }


    protected override void setNewIcon()
    {
        //自分のリストではなければ何もしない
        if (! data.isMyList) return;

        //表示前に判定しておく
        data.isNew = !PlayerPrefs.HasKey("UserIconNewFlag_" + data.icon_id);

        if (!PlayerPrefs.HasKey("UserIconNewFlag_" + data.icon_id))
        {
            PlayerPrefs.SetInt("UserIconNewFlag_" + data.icon_id, 1);
        }
    }
}
