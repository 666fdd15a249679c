/*
 * Loads the unit screen background sprite into UnitV2Data.BackGround from an asset bundle, showing
 * a loading indicator meanwhile and falling back to a retry loader on failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UnitV2;

public class UnitV2LoadAsset : Singleton<UnitV2LoadAsset>
{
    public IEnumerator AssetLoadBg (System.Action EndAction)
    {
        // ロード表示のオブジェクトをResourcesから探して表示アニメを行う
        UIAssetLoadController CtrlAsset = (Singleton<UnitV2Data>.Instance.BackGround.gameObject).AddComponent<UIAssetLoadController>();
        CtrlAsset.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L128x128B1136x1136, Singleton<UnitV2Data>.Instance.BackGround.transform ,null);

        using (NetworkManager.NetworkResponse nm = Singleton<NetworkManager>.Instance.LoadAssetBundle("/Image/Ui_bg/bu0002_tex", false, false)) {
            while (!nm.IsDone) yield return null;

            // オブジェクト削除
            CtrlAsset.DestroyAssetLoadParentObj();

            // Builds a sprite from the whole texture with a centred pivot; on failure
            // RetryAssetLoadBg is started by name, so renaming that method breaks this call.
            if(nm != null && nm.AssetBundle != null) {
                Texture2D tex = (Texture2D)nm.AssetBundle;
                Singleton<UnitV2.UnitV2Data>.Instance.BackGround.sprite = Sprite.Create(tex, new Rect(0f,0f,(float)tex.width,(float)tex.height), new Vector2(0.5f, 0.5f));
            }else{
                StartCoroutine("RetryAssetLoadBg");
            }
            // EndAction runs on success and failure alike, so the caller's setup continues even
            // while the retry is still loading.
            EndAction();
        }
    }
    IEnumerator RetryAssetLoadBg()
    {
        UIAssetLoadController loader = Singleton<UnitV2Data>.Instance.BackGround.gameObject.GetComponent<UIAssetLoadController>();

        if(loader == null){
            loader = Singleton<UnitV2Data>.Instance.BackGround.gameObject.AddComponent<UIAssetLoadController>();
        }

        loader.LoadUIsize = LoadingController.LOAD_UI_SIZE.L128x128B1136x1136;
        // Any leftover loading object is removed before Load starts a new one.
        loader.DestroyAssetLoadParentObj();
        loader.Load("/Image/Ui_bg/bu0002_tex",false,true);
        yield return null;
    }
}
