/*
 * Keeps a sniping cursor tied to an actor. Each frame Update parks this object beside the actor,
 * mirrored by facing, and sets the SnipingFlag bool on the icon and base Animators when aiming,
 * the ultimate state or auto mode changes. MovePosition and SetRotation move or turn the cursor.
 * The two flag checks then measure the icon from a pivot on TargetBase and store correctionAngle
 * and correctionLength, which CorrectionAngle uses to put the icon back inside the allowed arc and
 * distance band. ConvertDefaultPos resets the base rotation, the arc limits and the icon's default
 * spot, and Init supplies the actor and calls it first.
 */
using System.Collections;
using UnityEngine;

namespace Battle {
    /// <summary>
    /// 照準UIの操作を行うクラス.
    /// </summary>
    public class TargetIconController : MonoBehaviour
    {
        #region メンバ変数.
        /// 自機位置に対してのカーソル角度.
        private const int targetIconAngle = 28;

        /// 自機に対して X軸から見た照準の相対位置(簡易版).
        [SerializeField]
        private Vector2 DefaultWorldSpace = new Vector2(5.0f, 1.5f);

        /// 自機に対して X軸から見た照準の相対位置(詳細版).
        [SerializeField]
        private Vector2 TargetBasePos = new Vector2(0.5f, 0.75f);

        /// カーソル可動部の半径.
        [SerializeField]
        private float TargetIconSpace = 0.75f;

        /// 照準ベースの初期角度.
        [SerializeField]
        private int DefaultBaseAngle = 55;

        /// カーソルアイコンの回転角度 真中からプラスマイナスその数値の角度.
        [SerializeField]
        private int LimitIconAngle = 90;

        /// 照準の範囲の下限.
        [SerializeField]
        private float LenghtMin = 1.25f;

        /// 照準の範囲の上限.
        [SerializeField]
        private float LengthMax = 8.75f;

        /// Z方向の座標.
        private const float ParentPosZ = -1150.0f;

        /// 照準アイコンの初期相対位置.
        private Vector3 targetIconDefaultPos = new Vector3(0.0f, 5.0f, 0.0f);

        /// <summary>
        /// Every positioning method writes this transform, and the correction helpers also force
        /// its local z to 0.
        /// </summary>
        public GameObject TargetIcon; // Inspectorで直接ターゲットのオブジェクトをアタッチする.

        /// <summary>
        /// Its local rotation sets the middle of the allowed arc. Together with TargetIconSpace it
        /// also gives the pivot that angles and distances are measured from.
        /// </summary>
        public GameObject TargetBase; // Inspectorで直接ターゲットのベースオブジェクトをアタッチする.

        /// <summary>
        /// Null until Init gets a non-null actor; Update and SetRotation return early while it is
        /// null.
        /// </summary>
        private Actor actor;

        private Animator animTargetIcon;
        private Animator animBase;

        /// <summary>
        /// 照準の移動速度
        /// </summary>
        public float Speed = 0.2f;

        /// <summary>
        /// Values from earlier frames, compared in Update so that work happens only when facing,
        /// aiming or the ultimate state changes.
        /// </summary>
        bool oldFacingLeft = false;
        bool oldAiming = false;
        bool oldInUlt = false;

        /// <summary>
        /// Arc limits set in ConvertDefaultPos as the base local rotation turned by plus or minus
        /// LimitIconAngle / 2; the integer division gives 45 each way for 90.
        /// </summary>
        private Quaternion MaxAngle;

        private Quaternion MinAngle;

        private Vector3 Maxvec;

        private Vector3 Minvec;


        /// <summary>
        /// Written by the flag checks as the candidate's angle and distance, or the limit they were
        /// clamped to, and then read by CorrectionAngle.
        /// </summary>
        private float correctionAngle;
        private float correctionLength;
        private bool autoFlag = false;

        #endregion

        #region Unity関数.
        private void Start()
        {
        }

        /// <summary>
        /// After the actor check, the ultimate gate returns first and aiming is handled before auto
        /// mode. The parent is moved before the aiming return, so it follows the actor even while
        /// aiming.
        /// </summary>
        private void Update()
        {
            /// actorがいない場合カーソルの炎エフェクトを発火させないように.
            if (actor == null) {
                animTargetIcon.SetBool("SnipingFlag", false);
                animBase.SetBool("SnipingFlag", false);
                return;
            }
            if (PhotonSingleton<BattleManager>.Instance.InUlt) {
                // oldInUlt is updated only on a frame where the actor is aiming, so this hide is
                // retried each frame until that happens.
                if (oldInUlt != PhotonSingleton<BattleManager>.Instance.InUlt) {
                    if (actor.IsAiming) {
                        animTargetIcon.SetBool("SnipingFlag", false);
                        animBase.SetBool("SnipingFlag", false);

                        oldInUlt = PhotonSingleton<BattleManager>.Instance.InUlt;
                        oldAiming = actor.IsAiming;
                    }
                }
                return;
            }
            else {
                // On leaving the ultimate while aiming, the animation comes back on and the rest
                // of the frame is skipped. If not aiming, oldInUlt stays set and the check
                // repeats.
                if (oldInUlt != PhotonSingleton<BattleManager>.Instance.InUlt) {
                    if (actor.IsAiming) {
                        animTargetIcon.SetBool("SnipingFlag", true);
                        animBase.SetBool("SnipingFlag", true);

                        oldInUlt = PhotonSingleton<BattleManager>.Instance.InUlt;
                        return;
                    }
                }
            }

            /// 照準を覗いた(Aim + 切り替わった瞬間)の場合.
            if (actor.IsAiming && actor.IsSwitchingAiming) {
                // Trace: oldAiming is true and a switch starts, so SetView(false) runs and
                // oldAiming becomes false. This branch keeps matching while the switch lasts, and
                // once IsSwitchingAiming clears, the else-if below sees a change and reopens the
                // view.
                if (oldAiming) {
                    if (!PhotonSingleton<BattleManager>.Instance.IsAutoMode) {
                        SetView(!actor.IsAiming);
                    }
                    oldAiming = !actor.IsAiming;
                }
            }

                /// 切り替え時.
            else if (oldAiming != actor.IsAiming) {
                if (!PhotonSingleton<BattleManager>.Instance.IsAutoMode) {
                    SetView(actor.IsAiming);
                }
                oldAiming = actor.IsAiming;
            }

            /// オートモードに変更された場合, 照準を戻す処理.
            if (PhotonSingleton<BattleManager>.Instance.IsAutoMode) {
                /// 照準を見ていた時.
                if (oldAiming) {
                    // Runs on every auto-mode frame while aiming is recorded, keeping the view
                    // closed.
                    SetView(false);
                }
                autoFlag = PhotonSingleton<BattleManager>.Instance.IsAutoMode;
            }
                /// オートモード切り替えで照準を見ていた時.
            else if (PhotonSingleton<BattleManager>.Instance.IsAutoMode != autoFlag) {
                // Runs once when auto mode ends and restores the aiming state recorded in the
                // meantime.
                autoFlag = PhotonSingleton<BattleManager>.Instance.IsAutoMode;
                SetView(oldAiming);
            }

            /// 毎フレーム「カーソルの親」を移動させる.
            var actorPos = actor.gameObject.transform.position;
            var calcPos = (Vector3)TargetBasePos;
            if (actor.IsFacingLeft()) {
                // Mirrors the offset to the facing side, e.g. (0.5, 0.75) becomes (-0.5, 0.75)
                // when facing left.
                calcPos.x *= -1.0f;
            }
            gameObject.transform.position = new Vector3(actorPos.x + calcPos.x, actorPos.y + calcPos.y, ParentPosZ);

            /// 照準中はアイコン位置を戻さない.
            if (actor.IsAiming) {
                return;
            }


            /// 左右が変わった時を検知して照準アイコンをデフォルト位置に戻す.
            if (oldFacingLeft != actor.IsFacingLeft()) {
                // ConvertDefaultPos also turns TargetBase and recomputes the arc limits for the
                // new facing.
                TargetIcon.transform.position = ConvertDefaultPos();
                oldFacingLeft = actor.IsFacingLeft();
            }
        }
        #endregion

        #region 照準アイコンの初期化処理.

        /// <summary>
        /// 初期化処理.
        /// </summary>
        /// <param name="actor">現在UIを操作しているActor.</param>
        public void Init(Actor actor)
        {
            // Stored before the null check, so passing null clears an earlier actor.
            this.actor = actor;

            /// actorがnullの場合は何もしない.
            if (actor == null)
            {
                return;
            }

            // Seeded from the current state so the first Update sees no change of auto mode or
            // facing.
            this.autoFlag = PhotonSingleton<BattleManager>.Instance.IsAutoMode;
            this.oldFacingLeft = actor.IsFacingLeft();

            /// アニメーターを取得.
            animTargetIcon = TargetIcon.GetComponent<Animator>();
            animBase = TargetBase.GetComponent<Animator>();

            //TargetIconアイコンを初期位置に合わせる
            TargetIcon.transform.position = ConvertDefaultPos();
        }

        #endregion

        #region ビューをセットをする.
        /// <summary>
        /// 照準表示を切り替える.
        /// </summary>
        /// <param name="isView">表示するか否か.</param>
        private void SetView(bool isView)
        {
            /// アニメ設定を反映する.
            animTargetIcon.SetBool("SnipingFlag", isView);
            animBase.SetBool("SnipingFlag", isView);

            // 切り替えアニメーション後に照準位置を移動させる
            StopCoroutine(WaitAnimCoroutine());
            // WaitAnimCoroutine reads the flag set above, so it starts only after both SetBool
            // calls.
            StartCoroutine(WaitAnimCoroutine());
        }

        /// アニメーションとズレないようにするためのコルーチン.
        private IEnumerator WaitAnimCoroutine() {
            //照準を閉じる場合のみ0.2秒待ってからカーソル位置を戻す
            if (!animTargetIcon.GetBool("SnipingFlag")) {
                // When closing, the icon waits out the close animation before moving; when
                // opening, it moves at once.
                yield return new WaitForSeconds(0.2f);
            }
            //TargetIconかActorがいない場合は次に進まない
            if (TargetIcon == null || actor == null) {
                // Checked after the wait because Unity's null comparison reports objects destroyed
                // in the meantime.
                yield break;
            }
            TargetIcon.transform.position = ConvertDefaultPos();
        }

        #endregion

        #region 照準アイコンを動かす関数.

        /// <summary>
        /// 照準アイコンの位置を動かす.
        /// </summary>
        /// <param name="pos">位置.</param>
        public void SetPosition(Vector2 pos)
        {
            TargetIcon.transform.position = (Vector3)pos;
        }

        /// <summary>
        /// 位置を取得.
        /// </summary>
        /// <returns>照準の位置座標.</returns>
        public Vector2 GetPosition()
        {
            return (Vector2)TargetIcon.transform.position;
        }

        /// <summary>
        /// 照準の移動処理.
        /// </summary>
        /// <param name="norVec">移動方向.</param>
        public void MovePosition(Vector2 norVec)
        {
            /// 引数ベクトルが0.0なら表示を変えずに終了する.
            if (norVec == Vector2.zero)
            {
                return;
            }


            // The step is turned by minus this object's z rotation before being added to the
            // icon's local position. With a 30 degree rotation from SetRotation, a rightward input
            // is turned by -30 degrees.
            var ferEul = gameObject.transform.rotation.eulerAngles;
            var quaternionZ = Quaternion.Euler(0.0f, 0.0f, ferEul.z * -1);
            // Step length is the input length times Speed times the actor's Snipe trait, e.g. 1 x
            // 0.2 x 1.5 = 0.3 units.
            var afterV3 = quaternionZ * ((Vector3)norVec * (Speed * actor.Traits.Snipe()));

            // Both checks always run because each stores a value that CorrectionAngle needs.
            var correctionAngleFlag = CorrectionAngleFlag(afterV3);
            var correctionLengeFlag = CorrectionLengeFlag(afterV3);

            if (correctionAngleFlag && correctionLengeFlag)
            {
                TargetIcon.transform.localPosition += afterV3;
            }
            else
            {
                // If either check fails, the step is dropped and the icon is placed from the
                // stored angle and distance, each clamped where its check failed.
                CorrectionAngle();
            }
        }
        #endregion

        /// <summary>
        /// Returns the icon's default world position. As side effects it sets TargetBase's
        /// rotation, MaxAngle, MinAngle and this object's position.
        /// </summary>
        Vector3 ConvertDefaultPos()
        {
            var actorPos = actor.gameObject.transform.position;
            var defualtPos = (Vector3)DefaultWorldSpace;
            var calcPos = (Vector3)TargetBasePos;
            if (actor.IsFacingLeft())
            {
                /// 左右反転する.
                defualtPos.x *= -1.0f;
                calcPos.x *= -1.0f;
            }

            /// 向きに合わせてベースを回転する.
            TargetBase.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, actor.IsFacingLeft() ? DefaultBaseAngle : -DefaultBaseAngle);
            // Facing right with DefaultBaseAngle 55 gives base -55, MaxAngle -10 and MinAngle
            // -100, read in the checks as 350 and 260; facing left gives 100 and 10.
            MaxAngle = TargetBase.transform.localRotation * Quaternion.Euler(0.0f, 0.0f, LimitIconAngle / 2);
            MinAngle = TargetBase.transform.localRotation * Quaternion.Euler(0.0f, 0.0f, -LimitIconAngle / 2);

            /// 親をキャラの位置に合わせる処理.
            gameObject.transform.position = new Vector3(actorPos.x + calcPos.x, actorPos.y + calcPos.y, ParentPosZ);

            /// ベースの回転とカーソル角度から初期位置を求める.
            var targetPos =
                TargetBase.transform.rotation *
                Quaternion.Euler(0.0f, 0.0f, actor.IsFacingLeft() ? targetIconAngle : -targetIconAngle) *
                targetIconDefaultPos
                + gameObject.transform.position;

            // With nothing above TargetBase rotated and facing right, (0, 5, 0) is turned by -83
            // degrees in all and lands about (4.96, 0.61) from this object.
            return targetPos;
        }

        #region カーソルアイコンの移動、回転処理.
        /// <summary>
        /// Places the icon at the pivot plus (0, correctionLength, 0) turned by correctionAngle, so
        /// both values must come from a fresh pair of flag checks.
        /// </summary>
        private void CorrectionAngle()
        {
            var quaternion = Quaternion.Euler(0.0f, 0.0f, correctionAngle);
            var targetBasePosition = TargetBase.transform.localRotation * new Vector3(0.0f, TargetIconSpace, 0.0f);
            //Z座標が変わって大きさが激変するので0にする.
            TargetIcon.transform.localPosition = new Vector3(TargetIcon.transform.localPosition.x, TargetIcon.transform.localPosition.y, 0);
            TargetIcon.transform.localPosition = quaternion * new Vector3(0.0f, correctionLength, 0.0f) + targetBasePosition;
        }


        /// <summary>
        /// Measures the post-step point from TargetBase's local position plus the pivot offset.
        /// Returns true only when its angle lies strictly between the two limits.
        /// </summary>
        private bool CorrectionAngleFlag(Vector3 vec)
        {
            var targetBasePosition = TargetBase.transform.localRotation * new Vector3(0.0f, TargetIconSpace, 0.0f);
            //ここもZ座標が変わるので0にする.
            TargetIcon.transform.localPosition = new Vector3(TargetIcon.transform.localPosition.x, TargetIcon.transform.localPosition.y, 0);
            vec = TargetIcon.transform.localPosition + vec - TargetBase.transform.localPosition - targetBasePosition;

            // The direction becomes a z angle in the 0 to 360 range, the same form as the limits'
            // eulerAngles.z.
            vec = Quaternion.FromToRotation(Vector3.up, vec).eulerAngles;

            var vecZ = vec.z;

            correctionAngle = vecZ;

            if (MaxAngle.eulerAngles.z > vecZ)
            {
                if (MinAngle.eulerAngles.z < vecZ)
                {
                    return true;
                }
            }

            if (MaxAngle.eulerAngles.z < vecZ)
            {
                if (MinAngle.eulerAngles.z > vecZ)
                {
                    return true;
                }
            }

            // An angle below both limits clamps to MinAngle and one above both clamps to MaxAngle:
            // with limits 350 and 260, 200 becomes 260 and 355 becomes 350.
            if (MaxAngle.eulerAngles.z > vecZ)
            {
                if (MinAngle.eulerAngles.z > vecZ)
                {
                    correctionAngle = MinAngle.eulerAngles.z;
                    return false;
                }
            }

            if (MaxAngle.eulerAngles.z < vecZ)
            {
                if (MinAngle.eulerAngles.z < vecZ)
                {
                    correctionAngle = MaxAngle.eulerAngles.z;
                    return false;
                }
            }
            return false;
        }

        private bool CorrectionLengeFlag(Vector3 vec)
        {
            var targetBasePosition = TargetBase.transform.localRotation * new Vector3(0.0f, TargetIconSpace, 0.0f);
            //このZ座標が変わるので0にする.
            TargetIcon.transform.localPosition = new Vector3(TargetIcon.transform.localPosition.x, TargetIcon.transform.localPosition.y, 0);
            vec = TargetIcon.transform.localPosition + vec;

            var dnc = Vector3.Distance(TargetBase.transform.localPosition + targetBasePosition, vec);

            correctionLength = dnc;

            // Bounds are strict: with 1.25 and 8.75, a distance of 9.2 stores 8.75 and 0.5 stores
            // 1.25. A distance exactly on a bound returns false and keeps that distance.
            if (dnc > LenghtMin && dnc < LengthMax)
            {
                return true;
            }

            if (dnc < LenghtMin)
            {
                correctionLength = LenghtMin;
            }
            else if (dnc > LengthMax)
            {
                correctionLength = LengthMax;
            }

            return false;
        }
        #endregion

        #region 角度を設定する
        /// <summary>
        /// 角度を設定する.
        /// </summary>
        /// <param name="angle">回転角度.</param>
        public void SetRotation(float angle)
        {
            // Facing cannot be read without an actor, so no rotation is applied.
            if (actor == null)
            {
                return;
            }

            //回転してもTargetIconの位置は変えない
            var pos = TargetIcon.transform.position;
            // Facing right adds DefaultBaseAngle and facing left negates the sum, e.g. an angle of
            // 10 gives 65 or -65.
            gameObject.transform.rotation = Quaternion.Euler(0.0f, 0.0f,
                actor.IsFacingLeft() ? -angle - DefaultBaseAngle : angle + DefaultBaseAngle);

            // Restoring the saved world position keeps the icon in place despite the new rotation.
            TargetIcon.transform.position = pos;

            // Rechecks the current spot with no step and puts it back inside if the rotation left
            // it outside the arc or band.
            var correctionAngleFlag = CorrectionAngleFlag();
            var correctionLengeFlag = CorrectionLengeFlag();
            if (!correctionAngleFlag || !correctionLengeFlag)
            {
                CorrectionAngle();
            }
        }

        /// <summary>
        /// 角度を元に戻す.
        /// </summary>
        public void ResetRotation()
        {
            gameObject.transform.rotation = Quaternion.identity;

            if(actor == null)
            {
                return;
            }
        }
        #endregion

        /// <summary>
        /// Same angle test as above, for the current position with no step.
        /// </summary>
        private bool CorrectionAngleFlag()
        {
            var targetBasePosition = TargetBase.transform.localRotation * new Vector3(0.0f, TargetIconSpace, 0.0f);
            TargetIcon.transform.localPosition = new Vector3(TargetIcon.transform.localPosition.x, TargetIcon.transform.localPosition.y, 0);
            var vec = TargetIcon.transform.localPosition - TargetBase.transform.localPosition - targetBasePosition;

            vec = Quaternion.FromToRotation(Vector3.up, vec).eulerAngles;

            var vecZ = vec.z;

            correctionAngle = vecZ;

            if (MaxAngle.eulerAngles.z > vecZ)
            {
                if (MinAngle.eulerAngles.z < vecZ)
                {
                    return true;
                }
            }

            if (MaxAngle.eulerAngles.z < vecZ)
            {
                if (MinAngle.eulerAngles.z > vecZ)
                {
                    return true;
                }
            }

            if (MaxAngle.eulerAngles.z > vecZ)
            {
                if (MinAngle.eulerAngles.z > vecZ)
                {
                    correctionAngle = MinAngle.eulerAngles.z;
                    return false;
                }
            }

            if (MaxAngle.eulerAngles.z < vecZ)
            {
                if (MinAngle.eulerAngles.z < vecZ)
                {
                    correctionAngle = MaxAngle.eulerAngles.z;
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Same distance test, for the current position with no step.
        /// </summary>
        private bool CorrectionLengeFlag()
        {
            var targetBasePosition = TargetBase.transform.localRotation * new Vector3(0.0f, TargetIconSpace, 0.0f);
            TargetIcon.transform.localPosition = new Vector3(TargetIcon.transform.localPosition.x, TargetIcon.transform.localPosition.y, 0);
            var vec = TargetIcon.transform.localPosition;

            var dnc = Vector3.Distance(TargetBase.transform.localPosition + targetBasePosition, vec);

            correctionLength = dnc;

            if (dnc > LenghtMin && dnc < LengthMax)
            {
                return true;
            }

            if (dnc < LenghtMin)
            {
                correctionLength = LenghtMin;
            }
            else if (dnc > LengthMax)
            {
                correctionLength = LengthMax;
            }

            return false;
        }
    }
}
