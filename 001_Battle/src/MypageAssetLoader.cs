/*
 * Loads my-page artwork through NetworkManager asset bundle requests and keeps the results, either
 * in its own fields or in MypageObject. Init runs the main sequence as a coroutine: it waits for
 * the background prefab, loads the guild subscription effect when needed, loads the unit
 * background texture, then calls the caller's callback. Each loader polls its request once per
 * frame until IsDone and disposes it through using. Background paths depend on MypageData
 * background entries and on multiplayer and raid state, and banner sprites are cached per id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//アセットを読み込む
public class MypageAssetLoader : SingletonMonoBehaviour<MypageAssetLoader> {

    private Sprite BackGroundSprite;
    private GameObject BackGroundObj;
    /// <summary>
    /// Banner sprites keyed by banner id, filled by GetBigBannerImageCoroutine; an id is added only
    /// after its bundle loads.
    /// </summary>
    private Dictionary<long, Sprite> bigBannerSpriteDic = new Dictionary<long, Sprite>();

    public Sprite GetBackgroundSprite() {
        return BackGroundSprite;
    }

	public UnityEngine.Sprite GetBigBannerSprite(long id)
    {
        // Unknown or not-yet-loaded ids return null, so callers must handle a missing banner.
        if (!bigBannerSpriteDic.ContainsKey(id))
			return null;
        return bigBannerSpriteDic[id];
    }

    public GameObject GetBackgroundObj() {
        return BackGroundObj;
    }

    public void Init(Action endAction) {
        StartCoroutine(InitCoroutine(endAction));
    }

    IEnumerator InitCoroutine(Action endAction) {

        // The background loader reports completion only through its callback, so this flag lets
        // the coroutine wait for it frame by frame.
        var isBackImageEnd = false;
        GetBackGround(() => {
            isBackImageEnd = true;
         });
        while(!isBackImageEnd)
        {
            yield return 0;
        }

        // The guild effect loads only while a guild join request is pending; the unit background
        // always loads after it, one request at a time.
        if(Singleton<GameDataManager>.Instance.isGuildJoinRequest) {
            yield return StartCoroutine(LoadGuildSubscriptionEffect("/Production/UI/pu0010_pre"));
        }
        yield return StartCoroutine(LoadUnitBackGround("/Image/Ui_bg/bu0002_tex"));

        // A failed unit background or guild effect load leaves its MypageObject field unset but
        // does not stop this call.
        endAction();
    }

    IEnumerator LoadUnitBackGround(string url) {
        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true)) {
            while (!nr.IsDone) {
                yield return 0;
            }
            // On a failed load nothing is assigned and no retry happens; the sprite covers the
            // whole texture with a centred pivot.
            if (nr.AssetBundle != null) {
                var tex = ((Texture2D)nr.AssetBundle);
                SingletonMonoBehaviour<MypageObject>.Instance.UnitBgSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }
    }

    IEnumerator LoadGuildSubscriptionEffect(string url) {
        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true)) {
            while (!nr.IsDone) {
                yield return 0;
            }
            if (nr.AssetBundle != null) {
                SingletonMonoBehaviour<MypageObject>.Instance.GuildSubscriptionEffectAsset = (GameObject)nr.AssetBundle;
            }
        }
    }

    private void GetBackImage(Action endAction)
    {
        StartCoroutine(GetBackImageCoroutine(endAction));
    }

    private void GetBackGround(Action endAction)
    {
        StartCoroutine(GetBackGroundCoroutine(endAction));
    }

    IEnumerator GetBackGroundCoroutine(Action endAction)
    {
        // Start from the default path and use the DEFAULT entry of BgDic when present. Only when
        // multiplayer is unlocked and open and the rank reaches EventMRLimit can raid state
        // override it; rank 5 with a limit of 10 keeps the default.
        string url = "/Image/Ui_bg/bu0001_pre";
        if (SingletonMonoBehaviour<MypageData>.Instance.BgDic.ContainsKey(MypageData.BgType.DEFAULT)) {
            url = "/Image/Ui_bg/bu" + SingletonMonoBehaviour<MypageData>.Instance.BgDic[MypageData.BgType.DEFAULT].bg_id.Complete(4) + "_pre";
        }
        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg && Singleton<UserDataController>.Instance.isMultiOpening
            && Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit)
        {
            // The herald check comes first, so it wins when both checks hold; each case falls back
            // to a fixed path when BgDic has no entry for it.
            if (SingletonMonoBehaviour<MypageData>.Instance.CheckReidHerald())
            {
                if (SingletonMonoBehaviour<MypageData>.Instance.BgDic.ContainsKey(MypageData.BgType.RAID_HERALD)) {
                    url = "/Image/Ui_bg/bu" + SingletonMonoBehaviour<MypageData>.Instance.BgDic[MypageData.BgType.RAID_HERALD].bg_id.Complete(4) + "_pre";
                } else {
                    url = "/Image/Ui_bg/bu0006_pre";
                }
            }
            else if (SingletonMonoBehaviour<MypageData>.Instance.CheckReid())
            {
                if (SingletonMonoBehaviour<MypageData>.Instance.BgDic.ContainsKey(MypageData.BgType.RAID)) {
                    url = "/Image/Ui_bg/bu" + SingletonMonoBehaviour<MypageData>.Instance.BgDic[MypageData.BgType.RAID].bg_id.Complete(4) + "_pre";
                } else {
                    url = "/Image/Ui_bg/bu0007_pre";
                }
            }
        }
        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                this.BackGroundObj = (GameObject)nr.AssetBundle;
            }
            else
            {
                // On failure a fresh copy of this coroutine starts with the same callback and this
                // one exits, so endAction fires only after a later successful load, with the path
                // recomputed each time. If the component is gone, it falls through and calls
                // endAction without a background.
                if (this != null && this.gameObject != null)
                {
                    StartCoroutine(GetBackGroundCoroutine(endAction));
                    yield break;
                }
            }
        }
        if (endAction != null)
        {
            endAction();
        }
    }

    IEnumerator GetBackImageCoroutine(Action endAction)
    {
        string url = "/Image/Ui_bg/bu0001_tex";
        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg && Singleton<UserDataController>.Instance.isMultiOpening
            && Singleton<UserDataController>.Instance.MultiRankId >= Singleton<Config>.Instance.serverConfig.EventMRLimit)
        {
            if (SingletonMonoBehaviour<MypageData>.Instance.CheckReidHerald())
            {
                url = "/Image/Ui_bg/bu0006_tex";
            }
            else if (SingletonMonoBehaviour<MypageData>.Instance.CheckReid())
            {
                url = "/Image/Ui_bg/bu0007_tex";
            }
        }
        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, false))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                var texture = (Texture2D)nr.AssetBundle;
                var rect = new Rect(0, 0, texture.width, texture.height);
                var sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
                this.BackGroundSprite = sp;
            }
            else
            {
                // A failure starts a separate retry yet still calls endAction below, so the caller
                // can continue before BackGroundSprite is set.
                if (this != null && this.gameObject != null)
                {
                    StartCoroutine(RetryGetBackImageCoroutine());
                }
            }
        }
        if (endAction != null)
        {
            endAction();
        }
    }

    /// <summary>
    /// Passes true as the second LoadAssetBundle argument and chooses among the same texture paths,
    /// gating only on unlockMultiFlg and isMultiOpening. It restarts itself after every failure
    /// while this component exists and invokes no callback.
    /// </summary>
    IEnumerator RetryGetBackImageCoroutine()
    {
        string url = "/Image/Ui_bg/bu0001_tex";
        if (Singleton<Config>.Instance.serverConfig.unlockMultiFlg && Singleton<UserDataController>.Instance.isMultiOpening)
        {
            if (SingletonMonoBehaviour<MypageData>.Instance.CheckReidHerald())
            {
                url = "/Image/Ui_bg/bu0006_tex";
            }
            else if (SingletonMonoBehaviour<MypageData>.Instance.CheckReid())
            {
                url = "/Image/Ui_bg/bu0007_tex";
            }
        }
        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            if (nr.Error == null && nr.AssetBundle != null && nr.AssetBundle != null)
            {
                var texture = (Texture2D)nr.AssetBundle;
                var rect = new Rect(0, 0, texture.width, texture.height);
                var sp = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f));
                this.BackGroundSprite = sp;
            }
            else
            {
                if (this != null && this.gameObject != null)
                {
                    StartCoroutine(RetryGetBackImageCoroutine());
                }
            }
        }
    }

    private void GetBannerImage()
    {
        StartCoroutine(GetBannerImageAll());
    }

    /// <summary>
    /// Waits one frame before starting each banner coroutine, spreading requests over frames; Count
    /// is read again on every pass.
    /// </summary>
    IEnumerator GetBannerImageAll()
    {
        for (var i = 0; i < SingletonMonoBehaviour<MypageData>.Instance.bannerData.Count; i++)
        {
            yield return 0;
            StartCoroutine(GetBigBannerImageCoroutine(SingletonMonoBehaviour<MypageData>.Instance.bannerData[i].id));
        }
    }

    IEnumerator GetBigBannerImageCoroutine(Int64 id)
    {
        if (bigBannerSpriteDic.ContainsKey(id))
        {
            yield break;
        }

        // The id is left-padded with zeros to at least three digits: id 7 gives
        // /Image/Banner/ba007_02_tex, while id 1234 gives ba1234_02_tex.
        string url = "/Image/Banner/ba" + id.ToString().PadLeft(3, '0') + "_02_tex";

        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }
            if (nr.AssetBundle != null)
            {

                var texture = (Texture)nr.AssetBundle;
                var rect = new Rect(0, 0, texture.width, texture.height);
                // Full texture, centred pivot, 1 pixel per unit. A failed load adds nothing, so
                // GetBigBannerSprite keeps returning null for that id.
                var sp = Sprite.Create((Texture2D)texture, rect, new Vector2(0.5f, 0.5f), 1f);
                bigBannerSpriteDic.Add(id, sp);

            }
        }
    }
}
