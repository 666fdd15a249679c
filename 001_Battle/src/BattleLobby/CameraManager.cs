/*
 * Orthographic camera that trails a target actor, shakes on an RPC and can glide to an x position.
 * FixedUpdate lerps toward the target plus an offset (Range, Haight) unless a focus move is
 * running, and adds a decaying random shake on top. When the target turns, DelayFlip waits
 * DelayFlipTime and, if the turn still holds, mirrors Range to the other side. SetActor must be
 * called first, since following is driven by Target and targetTransform.
 */
using UnityEngine;
using BattleLobby;

namespace BattleLobby
{
/// <summary>
/// カメラの挙動を管理します。
/// </summary>
public class CameraManager : PhotonSingleton<CameraManager>
{
    /// <summary>
    /// カメラのZ軸
    /// バトルロビーで使っているだけ
    /// </summary>
    const float cameraZPosition = -100f;

    #region public変数
    /// <summary>
    /// カメラのY軸
    /// </summary>
    public float Haight = 1.2f;

    /// <summary>
    /// カメラのX軸
    /// </summary>
    public float Range = 3.8f;

    /// <summary>
    /// カメラの追従スピード
    /// </summary>
    public float Speed = 1.5f;

    /// <summary>
    /// カメラのサイズ
    /// </summary>
    public float Size = 6f;

    /// <summary>
    /// カメラの振り向くまでの時間
    /// </summary>
    public float DelayFlipTime = 0.2f;

    /// <summary>
    /// カメラの揺れの強さ
    /// </summary>
    public float ShakeAmount = 0.7f;

    /// <summary>
    /// 減少する割合
    /// </summary>
    public float DecreaseFactor = 1.0f;

    /// <summary>
    /// 注視位置に止まる時間
    /// </summary>
    public float FocusTime = 2f;
    #endregion

    #region private変数
    /// <summary>
    /// 注視中のActor
    /// </summary>
    public Actor Target;
    /// <summary>
    /// Set to 0.5 by ShakeRPC and reduced by deltaTime×DecreaseFactor each step; values at or below
    /// zero are reset to zero and stop the shake.
    /// </summary>
    private float shakePower = 0f;
    /// <summary>
    /// True while FocusCoroutine runs; following pauses so the two don't both write the position.
    /// </summary>
    private bool isFocusing;
    private Transform targetTransform;
    private Transform myTransform;

    /// <summary>
    /// 振り向くまでのCoroutine
    /// </summary>
    private Coroutine delayCoroutine;
    /// <summary>
    /// The facing that Range currently matches; a mismatch with the target's facing starts
    /// DelayFlip.
    /// </summary>
    private bool oldFacingLeft;
    private Vector3 nextPosition;
    private Vector3 lerpedPosition;
    #endregion

    /// <summary>
    /// 注視対象を設定します。
    /// </summary>
    /// <param name="actor"></param>
    public void SetActor(Actor actor)
    {
        Target = actor;
        this.targetTransform = actor.transform;
        oldFacingLeft = actor.IsFacingLeft();
    }

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        this.Initialize();
        this.GetComponent<Camera>().orthographicSize = this.Size;
    }

    /// <summary>
    /// FixedUpdate
    /// </summary>
    void FixedUpdate()
    {
        // 追尾許可状態なら
        if (Target != null && !isFocusing)
        {
            // ターゲットが反転したら
            if (delayCoroutine == null && oldFacingLeft != Target.IsFacingLeft())
            {
                // 振り向くまでのコルーチン
                delayCoroutine = StartCoroutine(DelayFlip());
            }

            CalculatePosition();
        }

        // シェイクが０より大きいとき更新する
        if (shakePower > 0f)
        {
            // カメラシェイク
            ShakeCamera();
        }
        else
        {
            // シェイクをリセットする
            shakePower = 0f;
        }
    }

    /// <summary>
    /// カメラの位置を計算します。
    /// </summary>
    private void CalculatePosition()
    {
        // Each step the camera covers the fraction deltaTime×Speed of the gap to target plus
        // offset. With a 0.02 s step and Speed 1.5 that is 3%, so a camera 10 units away moves 0.3
        // closer. Vector2.Lerp drops z, which is then pinned to -100.
        lerpedPosition = targetTransform.position;
        lerpedPosition.x += Range;
        lerpedPosition.y += Haight;
        // Actorの位置から移動させて
        // カメラの移動速度で補方してアクターへ近づける
        nextPosition = Vector2.Lerp(myTransform.position, lerpedPosition, Time.deltaTime * Speed);
        // カメラのZ位置を固定する
        nextPosition.z = cameraZPosition;

        // カメラの位置更新
       myTransform.position = nextPosition;
    }

    /// <summary>
    /// 振り向くまでに指定秒数を遅らせます。
    /// </summary>
    /// <returns></returns>
    private System.Collections.IEnumerator DelayFlip()
    {
        yield return new WaitForSeconds(DelayFlipTime);

        // Checked again after the delay, so a quick turn and turn back leaves Range unchanged;
        // flipping its sign keeps the offset on the new facing side.
        if (oldFacingLeft != Target.IsFacingLeft())
        {
            oldFacingLeft = Target.IsFacingLeft();
            Range *= -1f;
        }

        delayCoroutine = null;
    }

    /// <summary>
    /// カメラを揺らします。
    /// </summary>
    public void Shake()
    {
        // Sent to all clients, including this one, through the PhotonView.
        photonView.RPC("ShakeRPC", PhotonTargets.All);
    }

    /// <summary>
    /// 全クライアントでカメラの揺れを開始します。
    /// </summary>
    [PunRPC]
    private void ShakeRPC()
    {
        shakePower = 0.5f;
    }

    private void ShakeCamera()
    {
        // The offset is random inside a circle of radius shakePower×ShakeAmount, 0.35 at the start
        // with the defaults. With DecreaseFactor 1, shakePower 0.5 lasts half a second.
        Vector2 shakePos = Random.insideUnitCircle * shakePower * ShakeAmount;
        Vector3 pos = myTransform.position;
        pos.x += shakePos.x;
        pos.y += shakePos.y;
        myTransform.position = pos;

        shakePower -= Time.deltaTime * DecreaseFactor;
    }

    /// <summary>
    /// カメラを指定位置に移動させます。
    /// </summary>
    /// <param name="focusPositionX"></param>
    public void Focus(int focusPositionX)
    {
        if (isFocusing)
        {
            // Restarting by name cancels a move in progress; the new coroutine sets isFocusing
            // again.
            StopCoroutine("FocusCoroutine");
        }
        StartCoroutine("FocusCoroutine", (float)focusPositionX);
    }

    /// <summary>
    /// カメラを移動させるコルーチンです。
    /// </summary>
    /// <param name="focusPositionX"></param>
    /// <returns></returns>
    private System.Collections.IEnumerator FocusCoroutine(float focusPositionX)
    {
        isFocusing = true;
        Vector3 startAt = myTransform.position;
        Vector3 position = startAt;

        // カメラの移動時間
        float frame = FocusTime * 30;

        // なめらかにX軸を変更してカメラを移動させる
        for (float i = 0; i < frame; i++)
        {
            // Runs FocusTime×30 fixed steps (60 for 2 s), easing only x from the start position
            // toward focusPositionX with Easing.BackEaseIn.
            position.x = (float)Easing.BackEaseIn(i, startAt.x, focusPositionX - startAt.x, frame);
            myTransform.position = position;
            yield return new WaitForFixedUpdate();
        }

        isFocusing = false;
    }

    /// <summary>
    /// 変数の初期化します。
    /// </summary>
    private void Initialize()
    {
        // 変数の初期化
        Target = null;
        targetTransform = null;
        // Cached transform that every position update writes to.
        myTransform = this.transform;
        delayCoroutine = null;
    }
}
}
