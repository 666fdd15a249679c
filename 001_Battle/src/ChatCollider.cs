/*
 * Pulls a chat balloon's rigidbody back toward its rest position every frame and fits the outline
 * vertices and colliders to the current text size. The pull works like a spring: force = −0.1 ×
 * (local position − (0, −5)), so a balloon further away is pushed back harder.
 */
using UnityEngine;

public class ChatCollider : MonoBehaviourCustom
{
    #region Constants
    /// <summary>
    /// Margin added to the text size when building the shape.
    /// </summary>
    private const float frameSize = 8f;
    #endregion Constants

    #region SerializeFields
    /// <summary>
    /// コリジョンを持たせるオブジェクトのRectTransform
    /// </summary>
    public RectTransform TextRect;
    /// <summary>
    /// 外力を与えてコリジョンの位置をデフォルト位置に戻すためのリジッドボディ
    /// </summary>
    public Rigidbody2D regi;
    /// <summary>
    /// メッセージ本体に与えるサークルコリジョン
    /// </summary>
    public CircleCollider2D Circle2D01;
    /// <summary>
    /// 吹き出しに与えるサークルコリジョン
    /// </summary>
    public CircleCollider2D Circle2D02;
    /// <summary>
    /// 吹き出しに与えるボックスコリジョン
    /// </summary>
    public BoxCollider2D Box;

    /// <summary>
    /// 吹き出し形状の座標表示用の頂点
    /// </summary>
    public Transform[] Vertex;
    #endregion SerializeFields

    #region Fields
    private float decrease = 0.1f;
    private Vector3 defopos = new Vector3(0f, -5f, 0f);
    private Vector2 force = Vector2.zero;

    private Vector2 calcVec2 = Vector2.zero;
    #endregion Fields

    #region Methods
    /// <summary>
    /// 毎フレーム更新 
    /// </summary>
    private void Update()
    {
        this.updatePosition();
    }

    /// <summary>
    /// デフォルトの位置に戻すように外力を与える 
    /// </summary>
    private void updatePosition()
    {
        // Offset from rest: at local (10, −5) the offset is (10, 0) and the force becomes (−1, 0).
        this.force.Set(
            this.regi.gameObject.transform.localPosition.x - this.defopos.x,
            this.regi.gameObject.transform.localPosition.y - this.defopos.y);

        this.force *= (-this.decrease);

        this.regi.AddForce(this.force);

        this.SetBalloonSize(this.TextRect.sizeDelta);
    }

    private void SetBalloonSize(Vector2 size)
    {
        // With text size (200, 60) the top vertices are (−100, 48) and (100, 48), and the bottom
        // ones (−100, 8) and (100, 8).
        this.calcVec2.Set(-size.x / 2, frameSize + size.y - 20);
        this.Vertex[0].localPosition = this.calcVec2;
        this.calcVec2.Set(size.x / 2, frameSize + size.y - 20);
        this.Vertex[1].localPosition = this.calcVec2;
        this.calcVec2.Set(-size.x / 2, frameSize);
        this.Vertex[2].localPosition = this.calcVec2;
        this.calcVec2.Set(size.x / 2, frameSize);
        this.Vertex[3].localPosition = this.calcVec2;

        this.calcVec2.Set(0, size.y / 2);
        this.Circle2D01.offset = this.calcVec2;
        this.calcVec2.Set(0, size.y / 2);
        this.Circle2D02.offset = this.calcVec2;

        // With height 60 both circles sit at (0, 30) with radius 38.
        this.Circle2D01.radius = frameSize + size.y / 2;
        this.Circle2D02.radius = frameSize + size.y / 2;

        this.calcVec2.Set(0, frameSize + size.y / 2);
        this.Box.offset = this.calcVec2;
        // Box width is twice Vertex[1].x, which equals the text width, so (200, 60) gives a 200 ×
        // 76 box centred at (0, 38).
        this.calcVec2.Set(this.Vertex[1].localPosition.x * 2, (frameSize + size.y / 2) * 2);
        this.Box.size = this.calcVec2;
    }
    #endregion Methods
}
