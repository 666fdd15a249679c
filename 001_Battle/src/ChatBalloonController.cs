/*
 * Shows one chat balloon: a skinned-mesh bubble plus a Text, hidden at first and revealed a frame
 * later. It is held for delayTime seconds of real time, faded out, and then the object destroys
 * itself. SetMessage must be called while the object is active for the reveal and fade to run. The
 * three renderers share one private material copy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チャットのポップなどを管理するクラスです。
/// </summary>
public class ChatBalloonController : MonoBehaviour
{
    private const float screenWidth = 1136f;
    private const float screenHeight = 640f;

    /// <summary>
    /// グループチャットのテキスト
    /// </summary>
    public Text ChatText;

    /// <summary>
    /// ポイントの突起物
    /// </summary>
    public GameObject PointObj;

    /// <summary>
    /// 吹き出しで共有するマテリアル
    /// </summary>
    private Material dummyMaterial;

    /// <summary>
    /// チャットから離したい骨
    /// </summary>
    public GameObject Bone;

    /// <summary>
    /// マテリアル
    /// </summary>
    public SkinnedMeshRenderer[] smRenderer = new SkinnedMeshRenderer[3];

    /// <summary>
    /// ずらしたい値
    /// </summary>
    public float margin = 8;

    /// <summary>
    /// プレイヤー番号の指定に使う
    /// </summary>
    public int MyNum;

    /// <summary>
    /// 消すまでの遅延時間
    /// </summary>
    public float delayTime = 10f;

    /// <summary>
    /// チャットは最大12文字
    /// </summary>
    private int maxLength = 12;

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Cloned from renderer 0's shared material, so the SetColor calls below affect only this
        // balloon and not the asset other balloons use.
        dummyMaterial = new Material(smRenderer[0].sharedMaterial);
        smRenderer[0].sharedMaterial = dummyMaterial;
        smRenderer[1].sharedMaterial = dummyMaterial;
        smRenderer[2].sharedMaterial = dummyMaterial;             
    }

    /// <summary>
    /// 吹き出しを作成します。
    /// </summary>
    /// <param name="mes"></param>
    /// <param name="color"></param>
    /// <param name="num"></param>
    public void SetMessage(string mes, Color32 color, int num)
    {
        // 見えないようにして時間差で出す
        smRenderer[0].sharedMaterial.SetColor("_Color", new Color(smRenderer[0].sharedMaterial.color.r, smRenderer[0].sharedMaterial.color.g, smRenderer[0].sharedMaterial.color.b, 0));
        smRenderer[1].sharedMaterial.SetColor("_Color", new Color(smRenderer[1].sharedMaterial.color.r, smRenderer[1].sharedMaterial.color.g, smRenderer[1].sharedMaterial.color.b, 0));
        ChatText.color = new Color(color.r, color.g, color.b, 0);

        // 文字列の長さを調べる
        float textLength = mes.Length;
        if(textLength > maxLength)
        {
            textLength = maxLength;
        }
        
        // 文字列が最大値を超えていたら改行
        int textCount = 0;
        int enterCount = 1;
        string drawText = string.Empty;
        // Hard-wraps every 12 characters, so a 26-character message becomes 12, newline, 12,
        // newline, 2.
        for (int i = 0; i < mes.Length; i++)
        {
            if (textCount >= maxLength)
            {
                drawText += "\n";
                drawText += mes[i];
                ++enterCount;
                textCount = 1;
            }
            else
            {
                drawText += mes[i];
                ++textCount;
            }
        }
        ChatText.text = drawText;

        // Coroutines can't start on an inactive object; an inactive balloon keeps alpha 0 and is
        // never faded or destroyed here.
        if(this.gameObject.GetActive())
        {
            StartCoroutine(Coroutine(color));
        }
        
    }

    // テキストにテキストが合うまで少し待つ
    private IEnumerator Coroutine(Color32 color)
    {
        // Waiting one frame lets the Text layout update sizeDelta before it is used for
        // positioning.
        yield return 0;

        // The text's y is half its height plus margin minus 20; a height of 40 with margin 8 gives
        // 8. Outside the Battle scene z is pushed to -10000.
        ChatText.gameObject.transform.localPosition = new Vector3(0, ChatText.GetComponent<RectTransform>().sizeDelta.y / 2 + margin - 20,
            Singleton<GameSceneManager>.Instance.nowSceneName == SCENE_NAME.Battle ? 0 : -10000f );
        ChatText.color = color;
        smRenderer[0].sharedMaterial.SetColor("_Color", new Color(smRenderer[0].sharedMaterial.color.r, smRenderer[0].sharedMaterial.color.g, smRenderer[0].sharedMaterial.color.b, 0.8f));
        smRenderer[1].sharedMaterial.SetColor("_Color", new Color(smRenderer[1].sharedMaterial.color.r, smRenderer[1].sharedMaterial.color.g, smRenderer[1].sharedMaterial.color.b, 0.8f));

        // 待ってから消す
        StartCoroutine("WaitDisable");
    }

    private IEnumerator WaitDisable()
    {
        float startTime = Time.realtimeSinceStartup;
        // Per-frame alpha steps are 0.8/delayTime for the bubble and 1/delayTime for the text.
        // With delayTime 10 both reach zero in about ten frames after the real-time wait, which
        // ignores timeScale.
        float redu = 0.8f / delayTime;
        float tRedu = 1f / delayTime;
        while (Time.realtimeSinceStartup - startTime < delayTime)
        {
            yield return 0;
        }
        // Only the bubble's alpha ends the loop; renderer 1 shares the material, so both fade
        // together.
        while (smRenderer[0].sharedMaterial.color.a > 0)
        {
            Color rColor = new Color(smRenderer[0].sharedMaterial.color.r, smRenderer[0].sharedMaterial.color.g, smRenderer[0].sharedMaterial.color.b, (smRenderer[0].sharedMaterial.color.a - redu));
            smRenderer[0].sharedMaterial.SetColor("_Color", rColor);
            smRenderer[1].sharedMaterial.SetColor("_Color", rColor);
            Color tColor = new Color(ChatText.color.r, ChatText.color.g, ChatText.color.b, (ChatText.color.a - tRedu));
            ChatText.color = tColor;
            yield return 0;
        }
        Destroy(this.gameObject);
    }
}
