/*
 * Plays the limit-break presentation for one unit. Init disables the back button, shows a loading
 * placeholder and starts two downloads (the colour texture and the alpha texture) plus a
 * 4.9-second timer. Each download writes into a private material copy and bumps a shared counter,
 * and the image is shown only once both have arrived. Taps go through the button subscription made
 * in Start: a tap before the animation ends skips it, and a tap after it ends tears down the
 * break-limit controller and this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
/// <summary>
/// 限界突破アニメーション
/// </summary>
public class SuperAwakeEffect : MonoBehaviour
{
    public UIAssetLoadController unitProxy;

    public UnityEngine.UI.RawImage UnitImage;

    public UnityEngine.UI.Button NexTapAriea;

    public UnityEngine.Animator Anim;

    int Unit_id = 0;

    /// <summary>
    /// Number of finished downloads; SetMaterial waits until it reaches 2, one per texture.
    /// </summary>
    int textureCount = 0;

    /// <summary>
    /// Set by WaitTime after 4.9 seconds or by the first tap, and decides whether a tap skips or
    /// closes.
    /// </summary>
    public bool isEndAnim = false;

    /// <summary>
    /// Playback handle of the limit-break sound, kept so a skip or OnDestroy can stop it.
    /// </summary>
    CriAtomExPlayback? SuperAwake = null;

    // 立ち絵素材
    string[] AssetUrl = new string[2]
    {
        "_up_c_tex",
        "_up_a_tex"
    };

    Material mate;

    void OnDestroy()
    {
        Destroy(mate);
        mate = null;

        if (SuperAwake != null)
        {
            SuperAwake.Value.Stop();
        }
        SuperAwake = null;
    }

    void Awake()
    {
        // Works on a copy so setting textures here leaves the image's original material untouched;
        // OnDestroy destroys the copy.
        mate = new Material(UnitImage.material);
    }

    // Use this for initialization
    void Start()
    {
        SuperAwake = Singleton<CriSoundManager>.Instance.PlaySystemSE(CriSoundModel.SystemSE.BreakLimit);

        // Multi-touch taps and taps while Escape is held are ignored; First().Repeat()
        // re-subscribes after each accepted click.
        NexTapAriea.OnClickAsObservable()
            .Where(_ => Input.touchCount < 2 && !Input.GetKey(KeyCode.Escape))
            .First()
            .Repeat()
            .Subscribe(_ => {
                //決定音
                Singleton<CriSoundManager>.Instance.PlaySystemSE("TapSoundSE", CriSoundModel.buttonNameDic[SE_NAME.OK_SMALL]);

                if (isEndAnim)
                {
                    Singleton<BackButtonManager>.Instance.SetEneble(true);
                    // 通常クエストでタップ表示されて戻る場合はデータ再取得(ユニット詳細の限界突破ボタン誤表示防止)
                    if (Singleton<BreakLimitControllerV2>.Instance.Type == BreakLimitControllerV2.LimitBreakType.UNIT_DETAIL)
                    {
                        if (Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain != null)
                            Singleton<UnitDetailObjectV2>.Instance.UnitDetailMain.GetComponent<UnitDetailMainControllerV2>().InitFromBreakLimit();
                    }

                    Singleton<BreakLimitControllerV2>.Instance.DestroyUnitVoice();
                    Singleton<BreakLimitControllerV2>.Instance.DestroyUnitStrength();
                    DestroyImmediate(Singleton<BreakLimitControllerV2>.Instance.gameObject);
                    Destroy(gameObject);

                    Singleton<GameDataManager>.Instance.isConnect = false;
                }
                else
                {
                    isEndAnim = true;
                    Anim.SetBool("TapSkipFlag", true);
                    // Stopping by name only works because Init started WaitTime with its string
                    // name.
                    StopCoroutine("WaitTime");
                    SuperAwake.Value.Stop();
                    SuperAwake = null;
                }
       });
    }

    public void Init(int unit_id, int skin_id)
    {
        Singleton<BackButtonManager>.Instance.SetEneble(false);
        unitProxy.MakeAssetLoadingObj(unitProxy.LoadUIsize, unitProxy.transform, null);

        // ユニットアセットダウンロード
        StartCoroutine(Download(false, unit_id, skin_id));
        StartCoroutine(Download(true, unit_id, skin_id));
        StartCoroutine("WaitTime");
    }

    private IEnumerator Download(bool Alpha, int unit_id, int skin_id)
    {
        // The image stays invisible until SetMaterial turns it white.
        UnitImage.color = Color.clear;

        UnitAssetPath unitAsset = new UnitAssetPath(unit_id, skin_id);

        string url = String.Empty;

        if (Alpha)
        {
             url = GMSingleton<GameManager>.Instance.IconLoader.GetAlfaUnitUpperBodyAssetPath(unitAsset);
        }
        else
        {
             url = GMSingleton<GameManager>.Instance.IconLoader.GetUnitUpperBodyAssetPath(unitAsset);
        }
        using (var response = Singleton<NetworkManager>.Instance.LoadAssetBundle(url, true, false, 0, String.Empty))
        {

            // Polls the request once per frame until the bundle has loaded.
            while (!response.IsDone)
            {
                yield return 0;
            }
            if (!Alpha)
            {
                UnitImage.texture = response.AssetBundle as Texture2D;

                mate.SetTexture("_MainTex", response.AssetBundle as Texture2D);
            }
            else
            {
                mate.SetTexture("_AlphaTex", response.AssetBundle as Texture2D);
            }

            textureCount++;

            SetMaterial();
        }
    }

    private void SetMaterial()
    {
        // For example, if the colour texture finishes first, the count is 1 and this returns; when
        // the alpha texture finishes, the count is 2 and the material is applied.
        if (textureCount < 2)
        {
            return;
        }

        // 読み込み中画像を削除
        unitProxy.DestroyAssetLoadParentObj();

        UnitImage.material = mate;
        UnitImage.color = Color.white;
    }

    private IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(4.9f);

        isEndAnim = true;
    }
}
