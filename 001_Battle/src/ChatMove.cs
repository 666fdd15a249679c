/*
 * Moves a balloon each frame to follow a target object in the world. Init(target, size) finds an
 * anchor, placing the balloon once and turning on updates. The preferred anchor is a "head01"
 * child under a "face" child two levels down. SetCamera must run before that Init, since placement
 * projects through UICamera. Once initialized, the balloon destroys itself in any frame where
 * LobbyUI is null.
 */
using UnityEngine;

public class ChatMove : MonoBehaviourCustom
{
    #region Fields
    /// <summary>
    /// The followed object. Positioning is skipped while it is null.
    /// </summary>
    protected GameObject target;
    /// <summary>
    /// Head anchor found by Init. When it is null, the target's own position is used.
    /// </summary>
    protected GameObject targetHead;
    protected Vector2 size;
    /// <summary>
    /// GameObjectの位置をScreenPointに変換するUI用カメラ
    /// </summary>
    private Camera UICamera;
    /// <summary>
    /// 初期化済みか 
    /// </summary>
    private bool IsInit;

    /// <summary>
    /// ロビー画面用のGameObject 
    /// </summary>
    public GameObject LobbyUI;

    /// <summary>
    /// 表示位置の設定用ベクトル 
    /// </summary>
    protected Vector3 pos;

    protected Vector2 calcVec2 = Vector2.zero;
    protected Vector3 calcVec3 = Vector3.zero;
    #endregion Fields

    #region Methods
    /// <summary>
    /// 初期化処理 
    /// </summary>
    public void Init()
    {
        // Only turns on per-frame updates. The other Init must set a target before anything moves.
        this.IsInit = true;
    }

    /// <summary>
    /// 毎フレーム更新
    /// </summary>
    private void Update()
    {
        if (this.IsInit == false)
        {
            return;
        }

        if (this.target != null)
        {
            this.updatePosition();
        }

        if (this.LobbyUI == null)
        {
            // This also fires when LobbyUI was never assigned, so each instance needs one.
            MonoBehaviourCustom.Destroy(this.gameObject);
        }
    }

/// <summary>
/// Scales y by 1.775 divided by the screen aspect ratio. At 1920×1080 (about 1.778) the factor is
/// about 0.998; at 4:3 (about 1.333) it is about 1.331.
/// </summary>
private float getYposition(float y)
    {
        //screen ration
        float ratio = (float) Screen.width / (float) Screen.height;
        float basisOfRatio = 1.775f;
        float target_y = y * (basisOfRatio / ratio);
        return target_y;
    }

    /// <summary>
    /// 位置更新
    /// </summary>
    protected virtual void updatePosition ()
    {
        if(this.targetHead != null)
        {
            // Half a unit above the head anchor.
            this.calcVec3.Set(this.targetHead.transform.position.x, this.targetHead.transform.position.y + 0.5f, this.targetHead.transform.position.z);
            this.pos = this.UICamera.WorldToViewportPoint(this.calcVec3);
        }
        else
        {
            this.calcVec3.Set(this.target.transform.position.x, this.target.transform.position.y, this.target.transform.position.z);
            this.pos = this.UICamera.WorldToViewportPoint(this.calcVec3);
        }

        // Viewport 0–1 values become screen pixels, then local coordinates in the grandparent's
        // RectTransform, which must exist.
        this.calcVec2.Set(this.pos.x * Screen.width, this.pos.y * Screen.height);
        this.pos = this.calcVec2;
        this.calcVec2 = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            this.gameObject.transform.parent.parent.gameObject.GetComponent<RectTransform>(),
            this.pos,
            this.UICamera,
            out this.calcVec2);

        this.calcVec3.Set(this.calcVec2.x, this.calcVec2.y, 0);
        this.transform.localPosition = this.calcVec3;
    }

    /// <summary>
    /// カメラの設定 
    /// </summary>
    /// <param name="camera">参照先カメラ</param>
    public void SetCamera(Camera camera)
    {
        this.UICamera = camera;
    }

    /// <summary>
    /// 初期化処理 
    /// </summary>
    /// <param name="target">フキダシのターゲットのGameObject</param>
    public void Init(GameObject target, Vector2 size)
    {
        this.size = size;
        this.target = target;
        // Only grandchildren named "face" and their direct children are searched. The first
        // "head01" found is used and the method returns at once.
        foreach (Transform child in this.target.transform)
        {
            foreach (Transform child1 in child)
            {
                if (child1.gameObject.name == "face")
                {
                    foreach (Transform child2 in child1)
                    {
                        if (child2.gameObject.name == "head01")
                        {
                            this.targetHead = child2.gameObject;
                            this.updatePosition();
                            this.IsInit = true;
                            return;
                        }
                    }
                }
            }
        }
        // With no head found, the balloon follows the target's own position.
        this.updatePosition();
        this.IsInit = true;
    }
    #endregion Methods
}
