/*
 * Shows an edge-of-screen marker for an actor that is out of view. SetCompass stores the target
 * and arrow sprite, works out the icon path and hides the marker. The first Update starts the icon
 * load once. From then on, each frame projects the target's world position onto the canvas, clamps
 * it inside the edges and turns the arrow toward the real position. The marker shows only while it
 * is clamped, and the object destroys itself once the target is gone.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle
{
    public class UnitCompassUIController : MonoBehaviour
    {
        public int type { get; set; }
        /// <summary>
        /// Margin in canvas units that keeps the clamped marker away from the edges.
        /// </summary>
        protected float spriteSize = 86f;

        protected bool isXIn;
        protected bool isYIn;

        protected Vector2 uiPos = Vector2.zero;
        protected Vector2 canvasSize = Vector2.zero;

        public RawImage UnitIcon;
        public Image ArrowIcon;
        public CanvasGroup Group;
        public GameObject arrow;
        public GameObject targetObj { get; set; }
        protected bool isStart;

        string enemyUrl = "/Image/icon/Monster/mm";
        string userUrl = "/Image/illust/Icon_128/un";
        string path = string.Empty;

        // Animation
        protected Animator animator;

        public void SetCompass(int Type, Sprite arrowIcon, Actor Target)
        {
            targetObj = Target.gameObject;
            ArrowIcon.sprite = arrowIcon;
            // With Type 0, the ID shown is the base monster's id, looked up through the monster
            // entry's base_id; any other Type uses the actor's unit ID directly.
            int UnitId = (Type == 0) ? CacheManager.MonsterBaseMasterData[CacheManager.MonsterMasterData[Target.Status.UnitID.ToString()].base_id.ToString()].id : Target.Status.UnitID;
            // Pads the ID to four digits, so UnitId 12 with Type 0 gives "0012_tex".
            string type = string.Format("{0:D4}", UnitId) + ((Type == 0) ? "_tex" : "_mini_tex");
            string url = (Type == 0) ? enemyUrl : userUrl;

            UnitAssetPath assetPath = new UnitAssetPath(UnitId, Target.Status.SkinID);
            // For Type 0 the path is the base URL plus that name; other types ask the icon loader,
            // using both the unit and skin IDs.
            path = (Type == 0) ? url + type : GMSingleton<GameManager>.Instance.IconLoader.GetUnitIconPath(assetPath);

            OnOff(false);
        }

        void Update()
        {
            // The load runs once, on the first frame; isStart also stops targetScreenPos from
            // placing the marker before then.
            if (!isStart)
            {
                UnitIcon.gameObject.GetComponent<UIAssetLoadController>().Load(path, false, true);
                isStart = true;
            }

            targetScreenPos();
        }

        protected void OnOff(bool isOn)
        {
            // Without a loaded texture the marker stays invisible whatever isOn asks for.
            if (UnitIcon.texture == null)
            {
                Group.alpha = 0;
                return;
            }

            if (PhotonSingleton<BattleManager>.Instance.InUlt)
            {
                isOn = false;
            }

            Group.alpha = (isOn) ? 1 : 0;
        }

        /// <summary>
        /// ターゲットのスクリーン座標
        /// </summary>
        protected virtual void targetScreenPos()
        {
            if (!isStart)
            {
                return;
            }

            if (targetObj == null)
            {
                Destroy(gameObject);
                return;
            }

            isXIn = false;
            isYIn = false;
            canvasSize = Singleton<BattleUIController>.Instance.GetCanvasSize();

            Vector3 pos = Camera.main.WorldToViewportPoint(targetObj.transform.position);
            // Scales the 0..1 viewport position up to the canvas; viewport (1.2, 0.5) on a
            // 1920x1080 canvas gives (2304, 540).
            pos.Set(pos.x * canvasSize.x, pos.y * canvasSize.y, 0);

            uiPos = pos;

            // A target off the right side sits at canvas width - spriteSize - 40, which is 1794 on
            // a 1920-wide canvas.
            if (uiPos.x > canvasSize.x)
            {
                uiPos.x = canvasSize.x - spriteSize - 40f;
                isXIn = true;

                if (type != 0)
                {
                    // A nonzero type puts markers in rows 50 units apart, down from the top: type
                    // 1 at height - 90, type 2 at height - 140.
                    uiPos.y = canvasSize.y - (90 + (50 * (type - 1)));
                }
            }
            else if (uiPos.x < 0)
            {
                uiPos.x = spriteSize;
                isXIn = true;

                if (type != 0)
                {
                    uiPos.y = canvasSize.y - (90 + (50 * (type - 1)));
                }
            }

            // Y is clamped on its own, so a target off a corner sets both flags.
            if (uiPos.y > canvasSize.y)
            {
                uiPos.y = canvasSize.y - spriteSize;
                isYIn = true;
            }
            else if (uiPos.y < 0)
            {
                uiPos.y = spriteSize;
                isYIn = true;
            }

            // The marker is never lower than the middle of (height + 35); on a 1080-high canvas
            // that floor is 557.5. This holds even when no edge was hit.
            if (uiPos.y < (canvasSize.y + 35f) / 2f)
            {
                uiPos.y = (canvasSize.y + 35f) / 2f;
            }

            // The unclamped position is passed in, so the arrow points from the marker toward the
            // actual target.
            ArrowRotation(pos, uiPos);
            transform.localPosition = uiPos;

            if (isXIn || isYIn)
            {
                OnOff(true);
            }
            else
            {
                OnOff(false);
            }
        }

        protected virtual void ArrowRotation(Vector2 actorPos, Vector2 screenPos)
        {
            if (arrow == null)
            {
                return;
            }

            // The angle from the marker to the target, shifted by -90 degrees so a rotation of 0
            // points up; a target straight to the right gives -90.
            float rotationZ = (Mathf.Atan2((actorPos.y - screenPos.y), (actorPos.x - screenPos.x)) - (Mathf.PI / 2f)) * 180 / Mathf.PI;
            arrow.transform.localEulerAngles = new Vector3(0, 0, rotationZ);
        }
    }
}
