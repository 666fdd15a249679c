/*
 * Places battle UI under this object's transform: makeOutCameraUI spawns one compass per actor,
 * and SetCameraTarget keeps a single enemy and a single ally target icon, created on first use and
 * retargeted afterwards. Update switches both icons back on each frame while the player's actor
 * exists, no ult is running and the actor lacks the GradeUpBlind ailment.
 */
using UnityEngine;

namespace Battle
{
    public class OutCameraUIController : MonoBehaviour
    {
        public GameObject outCameraUIPrefab;
        public Sprite[] arrowSprite;
        public enum SPRITE_TYPE
        {
            BOSS,
            P1,
            P2,
            P3,
            P4,
            NPC
        };

        GameObject EnemyTargetIcon = null;
        GameObject AllyTargetIcon = null;
        CameraTargetIcon enemyTarget = null;
        CameraTargetIcon AllyTarget = null;
        Vector2 ScreenSize;
        float TagetIconvalue = 0.4f;

        //------------------------------------------------------------------------
        //指定オブジェクトをＵＩで表現
        public void makeOutCameraUI(SPRITE_TYPE type, Actor targetObj)
        {
            if (targetObj == null)
            {
                return;
            }

            if (outCameraUIPrefab == null)
            {
                return;
            }

            // SetParent keeps world values by default, so the scale is reset to one after
            // parenting.
            GameObject carsolObj = (GameObject)Instantiate(outCameraUIPrefab);
            carsolObj.transform.SetParent(transform);
            carsolObj.transform.localScale = Vector3.one;

            UnitCompassUIController compassController = carsolObj.GetComponent<UnitCompassUIController>();
            if (compassController == null)
            {
                compassController = carsolObj.AddComponent<UnitCompassUIController>();
            }
            // The enum value is the index into arrowSprite, so the sprites must follow the order
            // BOSS, P1 to P4, NPC.
            compassController.SetCompass((int)type, arrowSprite[(int)type], targetObj);
        }

        void Update()
        {
            if (PhotonSingleton<BattleManager>.Instance.MyActor != null && !PhotonSingleton<BattleManager>.Instance.InUlt && !PhotonSingleton<BattleManager>.Instance.MyActor.Status.HasStatusAilment(StatusAilment.GradeUpBlind))
            {
                ActiveTargetIcon();
            }
        }

        public void SetCameraTarget(GameObject prefab,Actor actor,bool enemy = true)
        {
            GameObject targetIcon = null;
            // A null actor hands off to RemoveTargetIcon for that side and returns.
            if (actor == null)
            {
                RemoveTargetIcon(enemy);
                return;
            }
            // True when the icon for the chosen side, enemy or ally, does not exist yet; only then
            // is a new one instantiated.
            bool EnemyFirst = false;
            if (enemy)
            {
                EnemyFirst = EnemyTargetIcon == null;
            }
            else
            {
                EnemyFirst = AllyTargetIcon == null;
            }
            

            if (EnemyFirst)
            {
                targetIcon = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity);
                targetIcon.transform.SetParent(transform);

                // Placed above the actor by twice UnitSize plus 0.4, converted to viewport
                // coordinates and scaled by the canvas size. The scale shrinks as the camera zooms
                // out: orthographicSize 5 gives 2.5 / 5 = 0.5.
                Vector2 calcPos = new Vector2(actor.transform.position.x, actor.transform.position.y + actor.UnitSize * 2 + TagetIconvalue);
                Vector2 calc = Camera.main.WorldToViewportPoint(calcPos);
                targetIcon.transform.localPosition = new Vector3(calc.x * Singleton<BattleUIController>.Instance.GetCanvasSize().x, calc.y * Singleton<BattleUIController>.Instance.GetCanvasSize().y, 0);
                float scale = 2.5f/Camera.main.orthographicSize;
                targetIcon.transform.localScale = new Vector3(scale, scale, scale);
            }

            if (enemy)
            {
                if (EnemyFirst)
                {
                    EnemyTargetIcon = targetIcon;
                    enemyTarget = targetIcon.AddComponent<CameraTargetIcon>();
                }
                
                // Cleared before the search, so an actor without a matching child keeps no mark
                // from the previous target.
                enemyTarget.TargetMark = null;
                enemyTarget.TargetActor = actor;
                // Looks one level below the actor's children for an object named "TargetIcon"; the
                // first match ends both loops.
                foreach (Transform tmp in actor.transform)
                {
                    foreach (Transform tmpChain in tmp)
                    {
                        if (tmpChain.gameObject.name == "TargetIcon")
                        {
                            enemyTarget.TargetMark = tmpChain.gameObject;
                            break;
                        }
                    }
                    if (enemyTarget.TargetMark)
                    {
                        break;
                    }
                }
            }
            else
            {
                if (EnemyFirst)
                {
                    AllyTargetIcon = targetIcon;
                    AllyTarget = targetIcon.AddComponent<CameraTargetIcon>();
                }
                // Ally icons never get a mark.
                AllyTarget.TargetMark = null;
                AllyTarget.TargetActor = actor;
            }
        }

        public void RemoveTargetIcon(bool enemy = true)
        {
            if (enemy)
            {
                if (enemyTarget != null)
                {
                    // Delegates to that side's CameraTargetIcon; nothing happens if that side was
                    // never created.
                    enemyTarget.RemoveTargetIcon();
                }
            }
            else
            {
                if (AllyTarget != null)
                {
                    AllyTarget.RemoveTargetIcon();
                }
            }
                
        }

        public void ActiveTargetIcon()
        {
            // Called from Update on every frame the conditions there hold.
            if (enemyTarget != null)
            {

                enemyTarget.SetActiveIcon(true);
            }
            if (AllyTarget != null)
            {

                AllyTarget.SetActiveIcon(true);
            }
        }
        public void makeComOutCameraUI(GameObject targetObj)
        {
        }
    }
}
