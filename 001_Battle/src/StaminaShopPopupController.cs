/*
 * Runs a shop popup. Init downloads the shop list, builds one prefab instance per goods entry, and
 * then wires the info and close buttons. StaminaShopConnect shows a loading window, polls the
 * download every frame, fills a dictionary keyed by goods id, and removes the window.
 * MakeShopGoodsList reads that dictionary, so it must run after the connect coroutine finishes.
 * LocalStaminaShopConnect does the same from a JSON file, and closing plays the exit animation
 * before destroying the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using LitJson;
using Object = UnityEngine.Object;

public class StaminaShopPopupController : MonoBehaviourCustom
{
    [SerializeField]
    private GameObject goodsParent;
    [SerializeField]
    private GameObject goodsPre;
    [SerializeField]
    private Button jemInfoButton;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Animator anim;

    private IDisposable jemDis;
    private IDisposable closeDis;
    /// <summary>
    /// Filled by SetGoodsData and read by MakeShopGoodsList; enumeration order of Values decides
    /// row order.
    /// </summary>
    private Dictionary<int, ItemShopGoods> itemGoodsDic = new Dictionary<int, ItemShopGoods>();
    /// <summary>
    /// Rows made by the last MakeShopGoodsList, kept so a rebuild can destroy them first.
    /// </summary>
    private List<GameObject> goodsObjList = new List<GameObject>();

    public void Init()
    {
        StartCoroutine(InitCoroutine());
    }

    private IEnumerator InitCoroutine()
    {
        // Waiting here ensures the dictionary is filled before rows are built; on a request error
        // it keeps its previous contents, empty on the first run.
        yield return StartCoroutine(StaminaShopConnect());
        MakeShopGoodsList();
        CtrlButton();
    }

    public IEnumerator StaminaShopConnect()
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;

        string url = Singleton<GameDataManager>.Instance.GetServerProgramPath() + "api/shop/list";

        using(var data = Singleton<NetworkManager>.Instance.Download(url))
        {
            while(!data.IsDone)
            {
                // yield return 0 waits one frame between IsDone checks.
                yield return 0;
            }
            // Reads data.shopItems only when the request reports no error.
            if (data.Error == null)
            {
                // The server response nests the list under data, while the local file holds
                // shopItems at its top level.
                SetGoodsData(data.JsonData["data"]["shopItems"]);
            }
        }
        // The loading window is removed whether or not the request succeeded.
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    public IEnumerator LocalStaminaShopConnect()
    {
        Singleton<GameUIManager>.Instance.ctrlLoading.MakeSmallLoadingWindow(LoadingController.LoadType.Connect);
        Singleton<GameDataManager>.Instance.isConnect = true;

        string url = "file://C:/Json/document.json";

        using (var data = Singleton<NetworkManager>.Instance.DownloadLocal(url))
        {
            while (!data.IsDone)
            {
                yield return 0;
            }
            if (data.Error == null)
            {
                JsonData json = JsonMapper.ToObject(data.Text);
                SetGoodsData(json["shopItems"]);
            }
        }
        Singleton<GameUIManager>.Instance.ctrlLoading.DestroyLoadingWindow();
    }

    private void SetGoodsData(JsonData json)
    {
        // Clearing first makes a reload replace the entries; Add throws if two entries share an
        // id.
        itemGoodsDic.Clear();
        for (int i = 0; i < json.Count; i++)
        {
            ItemShopGoods itemObj = new ItemShopGoods();
            itemObj.SetData(json[i]);
            itemGoodsDic.Add(itemObj.id, itemObj);
        }
    }

    private void MakeShopGoodsList()
    {
        for (int i = 0; i < goodsObjList.Count; i++)
        {
            // Destroy takes effect at the end of the frame, and the list is cleared right after so
            // old rows are not destroyed twice.
            Destroy(goodsObjList[i]);
        }
        goodsObjList.Clear();
        foreach(var data in itemGoodsDic.Values)
        {
            GameObject goodsObj = Object.Instantiate(goodsPre);
            goodsObj.transform.SetParent(goodsParent.transform);
            Singleton<GameUIManager>.Instance.InitRectTransform(goodsObj);

            StaminaShopGoodsBase goodsBase = goodsObj.GetComponent<StaminaShopGoodsBase>();
            // Each row receives its goods data and this controller.
            goodsBase.Init(data, this);
          
            goodsObjList.Add(goodsObj);
        }
    }

    public void CtrlButton()
    {
        CtrlJemButton();
        CtrlCloseButton();
    }

    private void CtrlJemButton()
    {
        // Disposing the old subscription keeps repeated CtrlButton calls from stacking click
        // handlers.
        if(jemDis != null)
        {
            jemDis.Dispose();
        }
        jemDis = null;

        jemDis =
            jemInfoButton
            .OnClickAsObservable()
            .Subscribe(_ =>
            {
                Singleton<GameUIManager>.Instance.ctrlShop.isAnimEnd = false;
                Singleton<GameUIManager>.Instance.ctrlShop.MakeCheckChargeInfoPopup();
            })
            .AddTo(this);
    }

    private void CtrlCloseButton()
    {
        if (closeDis != null)
        {
            closeDis.Dispose();
        }
        closeDis = null;

        closeDis =
            closeButton
            .OnClickAsObservable()
            .First()
            .Subscribe(_ =>
            {
                Close();
            })
            .AddTo(this);
    }

    public void Close()
    {
        Singleton<GameUIManager>.Instance.ctrlPopup.DeletePopupAfterAnim(anim, () =>
        {
            // Destruction waits for the exit animation via the callback.
            Destroy(this.gameObject);
        });
    }
}
