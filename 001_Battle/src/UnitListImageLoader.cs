/*
 * Puts each loaded texture on Target, then waits one frame before finishing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitListImageLoader : ExternalImageLoader {
    protected override IEnumerator ProcessAsset(Texture2D asset) {
        Target.texture = asset;
        yield return null;
    }
}
