/*
 * Downloads a texture and splits it into two sprites for UpTarget and DownTarget. Set stores the
 * url and starts the base Download coroutine. The ProcessAsset override then cuts the loaded
 * texture in half, either into rows or into columns depending on SidewaysCut.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExternalCutImageLoader : BaseProxy<Texture2D>
{
    /// <summary>横分割画像を対象とする場合は true</summary>
    public bool SidewaysCut = false;
    /// <summary>分割した画像の上の部分の貼り付け対象</summary>
    public Image UpTarget;
    /// <summary>分割した画像の下の部分の貼り付け対象</summary>
    public Image DownTarget;

    public void Set(string url)
    {
        this.url = url;
        StartCoroutine(Download());
    }

    /// <summary>ロードできたデータのラップ処理</summary>
    protected override IEnumerator ProcessAsset(Texture2D asset)
    {
        Sprite upSprite;
        Sprite downSprite;

        // Rect y counts from the texture's bottom edge, so with SidewaysCut UpTarget gets rows 0
        // to h/2. A 256×128 texture gives two 256×64 rects at y 0 and 64; integer division means
        // an odd height such as 129 yields 64 rows per half.
        if (SidewaysCut)
        {
            upSprite = Sprite.Create(asset, new Rect(0, 0, asset.width, asset.height / 2), new Vector2(1.0f, 0.5f));
            downSprite = Sprite.Create(asset, new Rect(0, asset.height / 2, asset.width, asset.height / 2), new Vector2(0.0f, 0.5f));
        }
        else
        {
            upSprite = Sprite.Create(asset, new Rect(0, 0, asset.width / 2, asset.height), new Vector2(0.5f, 0.0f));
            downSprite = Sprite.Create(asset, new Rect(asset.width / 2, 0, asset.width / 2, asset.height), new Vector2(0.5f, 1.0f));
        }

        UpTarget.sprite = upSprite;
        DownTarget.sprite = downSprite;

        yield return null;
    }
}
