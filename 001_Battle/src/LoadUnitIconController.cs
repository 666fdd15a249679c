/*
 * Shows a monster icon, chosen by id, on this object's RawImage. The image starts hidden. When the
 * object is enabled, a coroutine waits until id is non-zero, then loads the asset bundle under a
 * loading placeholder and shows the texture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// ID指定されたアイコン画像を読み込んで表示するスクリプト
public class LoadUnitIconController : MonoBehaviour 
{
    // アイテムID,ユニットID.ゴーストID
    public int id;
    RawImage image;
	
	void Awake()
	{
		this.image = this.gameObject.GetComponent<RawImage>();
        // Kept hidden until a texture is assigned, so OnEnable starts loading only if no icon is
        // shown yet.
        image.enabled = false;
	}
	
	void OnEnable () 
	{
        if(!image.enabled) StartCoroutine("SetLoadIcon");
	}

    IEnumerator SetLoadIcon()
    {
        while(id == 0) yield return 0;

        StartCoroutine("AssetLoadIcon"); 
    }

    IEnumerator AssetLoadIcon()
    {
        var path = id.Complete(4);

        var CtrlAsset = this.gameObject.GetComponent<UIAssetLoadController>();
        if(CtrlAsset == null) CtrlAsset = this.gameObject.AddComponent<UIAssetLoadController>();
        CtrlAsset.DestroyAssetLoadObj();
        CtrlAsset.MakeAssetLoadingObj(LoadingController.LOAD_UI_SIZE.L48x48, this.gameObject.transform, null);

        using(var nm = NetworkManager.Instance.LoadAssetBundle("/Image/icon/Monster/mm" + path + "_tex", true)){

            while(!nm.IsDone){
                yield return 0;
            }

            // A missing bundle leaves the image hidden.
            if(nm == null || nm.AssetBundle == null || nm.AssetBundle == null){
                yield break;    
            }

            this.image.texture = nm.AssetBundle as Texture;
            this.image.enabled = true;

            CtrlAsset.DestroyAssetLoadObj();
        }
    }

    void OnDestroy()
    {
        // Stops the coroutine by its string name, matching how it was started.
        StopCoroutine("AssetLoadIcon");
    }
}
