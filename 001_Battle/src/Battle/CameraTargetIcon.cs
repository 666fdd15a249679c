/*
 * Keeps a marker over one target actor on the UI canvas. Each frame it destroys itself once the
 * target is null and turns transparent outside battle. It deactivates during an ultimate or while
 * the local actor has GradeUpBlind. It then places itself above the actor, or at TargetMark if
 * set, and scales with the camera zoom. After deactivation its Update no longer runs, so only
 * SetActiveIcon(true) brings it back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class CameraTargetIcon : MonoBehaviour
    {
        public Actor TargetActor;
        public GameObject TargetMark;
        private CanvasGroup group;

        /// <summary>
        /// World-space gap added above the actor when there is no TargetMark.
        /// </summary>
        private float TagetIconvalue = 0.4f;

        // Use this for initialization
        void Start()
        {
            // May be null, in which case the alpha step is skipped.
            group = this.gameObject.GetComponent<CanvasGroup>();
        }

        // Update is called once per frame
        void Update()
        {
            CameraTargetIconUpdate();
        }

        /// <summary>
        /// 　情報の更新
        /// </summary>
        private void CameraTargetIconUpdate()
        {

            if (TargetActor == null)
            {
                // RemoveTargetIcon sets the target to null, so the icon destroys itself on its
                // next Update.
                DaleteCameraTargetIcon();
                return;
            }

            if (group != null)
            {
                if (!PhotonSingleton<BattleManager>.Instance.InBattle)
                {
                    group.alpha = 0;
                }
                else
                {
                    group.alpha = 1;
                }
            }

            if (PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                // Positioning below still runs in this frame. From the next frame Update stops
                // until the object is reactivated.
                this.gameObject.SetActive(false);
            }
            else if (PhotonSingleton<BattleManager>.Instance.MyActor != null &&
                     PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
            {
                this.gameObject.SetActive(false);
            }
            #region new Position code
            Vector2 newpos;
            if (TargetMark == null)
            {
                // Height is twice UnitSize plus 0.4 above the actor, so UnitSize 1 at y 0 gives y
                // 2.4.
                newpos = new Vector2(TargetActor.gameObject.transform.position.x,
                                          TargetActor.gameObject.transform.position.y + TargetActor.UnitSize * 2 + TagetIconvalue);
            }
            else
            {
                newpos = TargetMark.transform.position;
            }

            //Screen座標へ変換
            newpos = Camera.main.WorldToViewportPoint(newpos);

            //Screen座標をUI座標へ変換
            this.gameObject.transform.localPosition = new Vector2(newpos.x * Singleton<BattleUIController>.Instance.GetCanvasSize().x,
                newpos.y * Singleton<BattleUIController>.Instance.GetCanvasSize().y);

            // Scale is inverse to the orthographic size: size 5 gives 0.5 and size 2.5 gives 1, so
            // the marker shrinks as the camera zooms out.
            float TagetIconSizevalue = 2.5f / Camera.main.orthographicSize;

            this.gameObject.transform.localScale = new Vector3(TagetIconSizevalue, TagetIconSizevalue, TagetIconSizevalue);

            #endregion new Position code
        }

        /// <summary>
        /// ターゲットのNull設定
        /// </summary>
        public void RemoveTargetIcon()
        {
            TargetActor = null;
        }

        /// <summary>
        /// アイコン削除 
        /// </summary>
        private void DaleteCameraTargetIcon()
        {
            Destroy(this.gameObject);
        }

        /// <summary>
        /// アイコンの表示/非表示の切り替え
        /// </summary>
        public void SetActiveIcon(bool flag)
        {
            this.gameObject.SetActive(flag);
        }
    }
}
