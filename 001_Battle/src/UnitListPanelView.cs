/*
 * Drives a list panel cell that splits one downloaded unit texture into an upper and a lower
 * sprite, and refreshes its accessory slots by polling every frame. SetImage starts the load
 * through ImageCat only for a unit whose id is nonzero. LoadCoroutine counts loads in
 * loadGeneration so that only the newest load updates the images. Update compares the equipped
 * accessory ids with the ones cached in Accessory_ID and calls ObserveAccessory only when they
 * change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UnitListPanelView : UnitStatusView
{
    private UIAssetLoadController unitSplitProxy;

    /// <summary>
    /// ユニット画像の上
    /// </summary>
    public Image UpTarget;
    /// <summary>
    /// ユニット画像の下
    /// </summary>
    public Image BottomTarget;


    private GameObject unitSplitLoadingIcon;

    public ImageNumChanger RarityBackFrame;
    public ImageNumChanger RarityJobFrame;

    /// <summary>
    /// Last accessory ids passed to ObserveAccessory; both start at 0, so a unit with no
    /// accessories triggers no refresh until an id changes.
    /// </summary>
    long[] Accessory_ID = new long[2];

    /// <summary>
    /// Each LoadCoroutine takes the next number; a load whose number is no longer the latest
    /// discards its texture and skips its end action.
    /// </summary>
    private int loadGeneration;

    private void ImageCat(string FilePath)
    {
        // The loader object and loading icon are created on first use under UpTarget's
        // grandparent, then reused on later calls.
        if (unitSplitLoadingIcon == null)
        {
            GameObject Loader = new GameObject("Load");
            unitSplitProxy = Loader.AddComponent<UIAssetLoadController>();
            unitSplitProxy.LoadUIsize = LoadingController.LOAD_UI_SIZE.L64x64B256x512;
            Loader.transform.SetParent(UpTarget.transform.parent.parent);
            Loader.transform.localScale = Vector3.one;
            Loader.transform.localPosition = Vector3.zero;
            unitSplitLoadingIcon = unitSplitProxy.MakeAssetLoadingObjDontDestroyAtNotActive(unitSplitProxy.LoadUIsize, Loader.transform);
        }
        unitSplitLoadingIcon.SetActive(true);
        StartCoroutine(LoadCoroutine(FilePath, false, () => { unitSplitLoadingIcon.SetActive(false); }
            ));
    }


    IEnumerator LoadCoroutine(string filePath, bool isAlpha, System.Action endAction)
    {
        // e.g. if loads 1 and 2 start and load 1 finishes last, loadGeneration is 2, so load 1
        // changes nothing and the icon stays visible until load 2 ends.
        int generation = ++loadGeneration;

        // Both halves stay black while loading, and remain black if the download fails.
        UpTarget.color = Color.black;
        BottomTarget.color = Color.black;

        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(filePath, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // 回避ローカルではネットワークのエラー
            if (nr.Error == null && generation == loadGeneration)
            {
                var asset = (Texture2D)nr.AssetBundle;
                SetCutImage(asset);
            }
        }

        if (endAction != null && generation == loadGeneration) endAction();
    }

    void SetCutImage(Texture2D asset)
    {
        // The left half becomes the upper sprite, pivoted at its bottom center, and the right half
        // becomes the lower sprite, pivoted at its top center. For a 512x512 texture the rects are
        // (0,0,256,512) and (256,0,256,512).
        var UpSprite = Sprite.Create(asset, new Rect(0, 0, asset.width / 2, asset.height), new Vector2(0.5f,0.0f));
        var BottomSprite = Sprite.Create(asset, new Rect(asset.width / 2, 0, asset.width / 2, asset.height), new Vector2(0.5f, 1.0f));

        // The earlier sprites were made with Sprite.Create here, so they are destroyed before
        // being replaced rather than left behind.
        if (UpTarget.sprite != null) GameObject.Destroy(UpTarget.sprite);
        if (BottomTarget.sprite != null) GameObject.Destroy(BottomTarget.sprite);

        UpTarget.sprite = UpSprite;
        BottomTarget.sprite = BottomSprite;

        UpTarget.color = Color.white;
        BottomTarget.color = Color.white;
    }

    public override void UpdateUnitStatus()
    {
        base.UpdateUnitStatus();

        if (RarityBackFrame != null)
        {
            RarityBackFrame.Observe(data);
        }
        if (RarityJobFrame != null)
        {
            RarityJobFrame.Observe(data);
        }

    }

    protected override void SetImage()
    {
        base.SetImage();
        string Unit_ID = string.Format("{0:D4}", data.unit_id);

        UnitAssetPath unitAsset = new UnitAssetPath((int)data.unit_id, 0);
        // A panel with no user unit (id 0) loads no split image.
        if (data.id != 0)
        {
            ImageCat(GMSingleton<GameManager>.Instance.IconLoader.GetUnitTanzakuSmallAssetPath(unitAsset));
        }
    }

    void Update()
    {
        observeAccessory();
    }

    /// <summary>
    /// Polled every frame: refreshes accessories only when an id changes and every slot is active.
    /// </summary>
    void observeAccessory()
    {
        if (this.AccessoryView.Length <= 0) return;
        if (AccessoryView[0].gameObject.GetActive() == false) return;
        if (AccessoryView.Length > 1 && AccessoryView[1].gameObject.GetActive() == false) return;
        if (Accessory_ID[0] == data.accessories_id && Accessory_ID[1] == data.accessories_id_2) return;
        Accessory_ID[0] = data.accessories_id;
        Accessory_ID[1] = data.accessories_id_2;
        ObserveAccessory();
    }
}
