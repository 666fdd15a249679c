/*
 * Downloads a texture and shows it on a RawImage. Set only starts the download. SetWaitDownload
 * also drives endFlag so callers can poll for completion. SetHidden disables Target until the
 * download coroutine ends, so nothing is shown while loading.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExternalImageLoader : BaseProxy<Texture2D>
{
    /// <summary>貼り付け対象</summary>
    public RawImage Target;

    public void Set(string url)
    {
        this.url = url;
        StartCoroutine(Download());
    }

    /// <summary>ダウンロードが終了したか</summary>
    public bool endFlag { private set; get; }

    public void SetWaitDownload(string url)
    {
        StartCoroutine(SetWaitDownloadCoroutine(url));
    }

    IEnumerator SetWaitDownloadCoroutine(string url)
    {
        endFlag = false;

        this.url = url;
        yield return StartCoroutine(Download());

        endFlag = true;
    }

    public void SetHidden(string url)
    {
        StartCoroutine(SetHiddenCoroutine(url));
    }

    IEnumerator SetHiddenCoroutine(string url)
    {
        Target.enabled = false;

        this.url = url;
        yield return StartCoroutine(Download());

        Target.enabled = true;
    }

    protected override IEnumerator ProcessAsset(Texture2D asset)
    {
        // With no Target, the loaded texture is simply dropped instead of raising an error.
        if (Target != null)
        {
            Target.texture = asset;
        }
        yield return null;
    }
}
