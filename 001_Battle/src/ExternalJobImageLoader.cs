/*
 * Downloads a texture and wraps it in one full-size sprite for an Image. ProcessAsset sets the
 * pivot at the bottom-left corner (0,0) and skips the assignment when Target is unset.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExternalJobImageLoader : BaseProxy<Texture2D>
{
    /// <summary>貼り付け対象</summary>
    public Image Target;

    public void Set(string url)
    {
        this.url = url;
        StartCoroutine(Download());
    }

    /// <summary>ロードできたデータのラップ処理</summary>
    protected override IEnumerator ProcessAsset(Texture2D asset)
    {
        if (Target != null)
        {
            Target.sprite = Sprite.Create(asset, new Rect(0, 0, asset.width, asset.height), new Vector2(0, 0));
        }
        yield return null;
    }
}
