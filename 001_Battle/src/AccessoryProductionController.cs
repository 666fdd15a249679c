using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AccessoryProductionController : MonoBehaviourCustom
{
    /// <summary>
    /// Taps before this many seconds skip the animation, and taps after it close the screen. It
    /// should match the animation length.
    /// </summary>
    [SerializeField]
    private float ProductionTime = 4.5f;    // 出現までのアニメーション時間を計算したもの[s]
    [SerializeField]
    private float WaitCloseTime = 0.2f;     // 強化成功の光が出てから画面が消えるまでの時間
    [SerializeField]
    private GameObject[] RuneEffects;       // ルーンの配置数毎のエフェクト
    [SerializeField]
    private Button TapArea;                 // タップエリア
    [SerializeField]
    private Animator Anim;                  // 生成時のアニメーター

    [SerializeField]
    private UIAssetLoadController BeforeIconLoader; // 生成前のIconLoader
    [SerializeField]
    private UIAssetLoadController AfterIconLoader;  // 生成後のIconLoader

    private bool tapFlag = false;           // 演出終了制御用のフラグフラグ
    private float nowTime = 0.0f;           // 演出の表示経過時間

    private CriAtomExPlayback? ArtifactStrProduction;
    public GameObject NextLabel;
    public GameObject CursolImage;

    void Start()
    {
        //SE再生
        ArtifactStrProduction = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.ArtifactStrProduction);
    }

    void Update()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="runeNum">配置数</param>
    /// <param name="userAcceData">強化後のデータ</param>
    /// <param name="endAction">演出終了後の処理</param>
    public void Init(int runeNum, UserAccessoryData userAcceData, UnityAction endAction)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);

        // The connecting flag is set here while this screen is running.
        Singleton<GameDataManager>.Instance.isConnect = true;

        // 初期化
        tapFlag = false;
        nowTime = 0.0f;
        
        // エフェクトを切り替え
        int index = 0;
        foreach (GameObject effect in RuneEffects)
        {
            // Only the effect whose index is runeNum minus 1 is shown. A runeNum of 0, or one
            // larger than the array, shows no effect.
            effect.SetActive(index == runeNum - 1);
            ++index;
        }

        // Icon表示
        SetIcons(userAcceData);

        // 演出終了イベントセット
        SetTapEvent(endAction);

        // 経過時間計測コルーチン実行
        StartTimeCount();


        // During tutorial step 3 the next-label and cursor start hidden and only appear once the
        // animation has fully played.
        if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
        {
            NextLabel.SetActive(false);
            CursolImage.SetActive(false);
        }
    }

    /// <summary>
    /// 演出終了イベントをタップに登録
    /// </summary>
    /// <param name="endAction">演出終了時処理</param>
    private void SetTapEvent(UnityAction endAction)
    {
        // Taps with two or more fingers, taps while Escape is held, and taps after the production
        // canvas is gone are ignored. First().Repeat() re-subscribes after each accepted tap.
        TapArea.OnClickAsObservable().Where(
            _ => Input.touchCount < 2 &&
            !Input.GetKey(KeyCode.Escape) &&
            AccessoryControllerV2.Instance.AcceProductionCanvas != null
            ).
            First().
            Repeat().
            Subscribe(_ =>
            {
                // すでにタップ済みの場合は処理しない
                if (tapFlag) return;
                // 一定時間経過を確認
                if (nowTime >= ProductionTime)
                {
                    // アニメーション終了
                    tapFlag = true;
                    // tapFlag is set before the end trigger, so repeated taps cannot start
                    // WaitTriggerAnim twice.
                    Anim.SetTrigger("EndFlag");
                    // 残りの演出が終わったら処理が呼ばれるように予約
                    StartCoroutine(WaitTriggerAnim(endAction));
                }
                else
                {
                    if (Singleton<GameDataManager>.Instance.userData.tutoArtifact == (int)TutorialController.TutorialTransStep.ARTIFACT_2)
                    {
                        // The tutorial cannot skip the animation. Taps only count after
                        // ProductionTime has passed.
                        return;
                    }

                    // 演出終了時間カウント用のロジックを止める
                    StopCoroutine("TimeCountCoroutine");
                    Anim.SetTrigger("TapSkipFlag");
                    // Setting nowTime to the full time makes the next tap take the closing branch.
                    nowTime = ProductionTime;
                    // SEを止める
                    ArtifactStrProduction.Value.Stop();
                }
            }).AddTo(gameObject);
    }

    /// <summary>
    /// TapFlagがアニメーターに伝わるまで待つ
    /// </summary>
    private IEnumerator WaitTriggerAnim(UnityAction endAction)
    {
        //視聴制御
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(false);
        // TapFlagがアニメーターに伝わるだけの時間を待つ
        yield return new WaitForSeconds(WaitCloseTime);
        //通信系以外のUI操作は有効に
        Singleton<GameSceneManager>.Instance.SetEventSystemEneble(true);
        // Imageを落とす
        AccessoryControllerV2.Instance.DestoryUpgradeProduction();
        // 引数の終了時間イベントを実行
        endAction();
    }

    /// <summary>
    /// Icon表示
    /// </summary>
    /// <param name="data">対象の武器</param>
    private void SetIcons(UserAccessoryData data)
    {
        // 強化前画像読み込み
        var path = string.Format("/Image/icon/Equip/eq{0:D4}_tex",
                CacheManager.AccessoryUpgradeMasterData[data.accessoryDM.id.ToString()][data.rank.ToString()].id);
        Load(path, BeforeIconLoader);

        // 強化後画像読み込み
        var upgrade = data.GetUpgrade();
        // The after-upgrade icon uses the accessory id and rank from GetUpgrade, so it shows the
        // result of the upgrade.
        path = string.Format("/Image/icon/Equip/eq{0:D4}_tex",
                CacheManager.AccessoryUpgradeMasterData[upgrade.accessoryDM.id.ToString()][upgrade.rank.ToString()].id);
        Load(path, AfterIconLoader);

    }

    /// <summary>
    /// 経過時間カウントをスタート
    /// </summary>
    public void StartTimeCount()
    {
        StopCoroutine("TimeCountCoroutine");
        StartCoroutine("TimeCountCoroutine");
    }

    /// <summary>
    /// 経過時間カウントを制御するコルーチン
    /// </summary>
    IEnumerator TimeCountCoroutine()
    {
        // The label only needs to appear when it was hidden at start, that is, in tutorial step 3.
        // Otherwise isActive starts true and nothing changes.
        bool isActive = Singleton<GameDataManager>.Instance.userData.tutoArtifact != (int)TutorialController.TutorialTransStep.ARTIFACT_2;
        while (!tapFlag)
        {
            nowTime += Time.deltaTime;

            if(nowTime >= ProductionTime && isActive == false)
            {
                isActive = true;
                NextLabel.SetActive(true);
                CursolImage.SetActive(true);
                 
            }

            yield return 0;
        }
    }

    /// <summary>
    /// 画像ロード
    /// </summary>
    /// <param name="FilePath">ファイルパス</param>
    /// <param name="loader">UIAssetLoadController</param>
    public void Load(string FilePath, UIAssetLoadController loader)
    {
        loader.DestroyAssetLoadParentObj();
        InitTex(loader);
        loader.MakeAssetLoadingObj(loader.LoadUIsize, loader.transform);
        var co = LoadCoroutine(loader, FilePath, false, (result) =>
        {
            if (result)
            {
                loader.DestroyAssetLoadParentObj();
                SetEndTexColor(loader);
            }
        });
        // Coroutines cannot start on an inactive object, so the load is skipped there and the icon
        // stays transparent.
        if (gameObject.activeInHierarchy) StartCoroutine(co);
    }

    /// <summary>
    /// 画像ロード
    /// </summary>
    private IEnumerator LoadCoroutine(UIAssetLoadController loader, string filePath, bool isAlpha, Action<bool> endAction)
    {
        using (var nr = Singleton<NetworkManager>.Instance.LoadAssetBundle(
            filePath, true))
        {
            while (!nr.IsDone)
            {
                yield return 0;
            }

            // A failed load is retried with no limit, by recursion, until it succeeds. Each retry
            // passes the callback on, so the retry that succeeds reports.
            if (nr.Error == null && nr.AssetBundle != null)
            {
                SetTex(nr.AssetBundle, isAlpha, loader);
                yield return 0;
            }
            else
            {
                // エラーの場合はリトライ
                yield return StartCoroutine(LoadCoroutine(loader, filePath, isAlpha, endAction));
                yield break;
            }

            if (endAction != null)
            {
                endAction(nr.Error == null);
            }
        }
    }

    private void InitTex(UIAssetLoadController loader)
    {
        var img = loader.GetComponent<Image>();
        if (img != null)
        {
            img.sprite = null;
            Color color = img.color;
            // The image is hidden by alpha rather than being disabled, so layout stays the same.
            // SetEndTexColor brings the alpha back to 1.
            color.a = 0;
            img.color = color;
        }
        else
        {
            var rawImg = loader.GetComponent<RawImage>();
            if (rawImg != null)
            {
                rawImg.texture = null;
                Color color = rawImg.color;
                color.a = 0;
                rawImg.color = color;
            }
        }
    }

    private void SetEndTexColor(UIAssetLoadController loader)
    {
        var img = loader.GetComponent<Image>();
        if (img != null)
        {
            Color color = img.color;
            color.a = 1;
            img.color = color;
        }
        else
        {
            var rawImg = loader.GetComponent<RawImage>();
            if (rawImg != null)
            {
                Color color = rawImg.color;
                color.a = 1;
                rawImg.color = color;
            }
        }
    }

    private void SetTex(UnityEngine.Object asset, bool isAlpha, UIAssetLoadController loader)
    {
        var img = loader.GetComponent<Image>();
        if (img != null)
        {
            SetSprite(asset, img, isAlpha);
        }
        else
        {
            var rawImg = loader.GetComponent<RawImage>();
            SetTex2D(asset, rawImg, isAlpha);
        }
    }
    private void SetSprite(UnityEngine.Object asset, Image img, bool isAlpha)
    {
        Texture2D tex = (Texture2D)asset;
        Rect rect = new Rect(0, 0, tex.width, tex.height);
        // The pivot is at the centre and there is 1 pixel per unit.
        var sprite = Sprite.Create(tex, rect, new Vector2(0.5f, 0.5f), 1.0f);

        // Alpha textures only feed the material's _AlphaTex and never replace the visible sprite.
        if (!isAlpha)
        {
            // アルファでない場合はセットする
            img.sprite = sprite;
        }
        if (img.material != null)
        {
            if (!isAlpha)
            {
                img.material.SetTexture("_MainTex", sprite.texture);
            }
            else
            {
                img.material.SetTexture("_AlphaTex", sprite.texture);
            }
        }
    }
    private void SetTex2D(UnityEngine.Object asset, RawImage img, bool isAlpha)
    {
        if (!isAlpha)
        {
            img.texture = (Texture2D)asset;
        }
        if (img.material != null)
        {
            if (!isAlpha)
            {
                img.material.SetTexture("_MainTex", (Texture2D)asset);
            }
            else
            {
                img.material.SetTexture("_AlphaTex", (Texture2D)asset);
            }
        }
    }
}
