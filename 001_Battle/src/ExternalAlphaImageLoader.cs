/*
 * Downloads a texture through BaseProxy<Texture2D> and, in ProcessAsset, sets it as the material's
 * _AlphaTex while also keeping it in textureTarget. SetWaitDownload wraps the download so that
 * endFlag is false while it runs and true once Download has finished, which lets callers poll for
 * completion.
 */
using System.Collections;
using UnityEngine;

public class ExternalAlphaImageLoader : BaseProxy<Texture2D>
{
    /// <summary>アルファテクスチャの貼り付け対象</summary>
    public Material materialTarget;
    /// <summary>読み込んだテクスチャ</summary>
    public Texture2D textureTarget;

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

    protected override IEnumerator ProcessAsset(Texture2D asset)
    {
        materialTarget.SetTexture("_AlphaTex", asset);
        textureTarget = asset;
        yield return null;
    }
}
