/*
 * Keeps a chat balloon's physics body tethered to its local origin. Each fixed step a force of
 * -0.03 times its local position pulls it back; at (100, 20) the force is (-3, -0.6). Drifting
 * beyond ±150 in x or ±40 in y snaps it to the origin. On collision it pushes the other body up
 * and lifts itself when the other balloon's MyNum is higher.
 */
using UnityEngine;

public class ChatBallonColliderController : MonoBehaviourCustom
{
    public Rigidbody2D rigidBody2D;
    public ChatBalloonController controller;

    public float limitPosX = 150;
    public float limitPosY = 40;
    private const float addForce = 0.03f;

    // ふきだし目掛けて力を加える
    void FixedUpdate()
    {
        var vec = new Vector2(gameObject.transform.localPosition.x,transform.localPosition.y);
        vec *= -addForce;
        this.GetComponent<Rigidbody2D>().AddForce(vec, ForceMode2D.Force);

        // 一定値を超えたら迎えに行く
        if (transform.localPosition.x > limitPosX || transform.localPosition.x < -limitPosX || transform.localPosition.y > limitPosY || transform.localPosition.y < -limitPosY)
        {
            transform.localPosition = new Vector3(0,0,0);
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        // Collisions with layer 16 are ignored entirely.
        if (col.gameObject.layer == 16)
            return;

        var vec = new Vector2(0, 1.2f);
        if (col.gameObject.GetComponent<Rigidbody2D>() != null)
            col.gameObject.GetComponent<Rigidbody2D>().velocity = vec;

        if (col.gameObject.GetComponent<ChatBallonColliderController>() && col.gameObject.GetComponent<ChatBallonColliderController>().controller != null)
        {
            if (col.gameObject.GetComponent<ChatBallonColliderController>().controller.MyNum > controller.MyNum)
            {
                this.GetComponent<Rigidbody2D>().velocity = vec;
            }
        }
    }

    void OnCollisionExit2D(Collision2D col)
    {
    }
}
